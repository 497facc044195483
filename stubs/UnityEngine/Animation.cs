// Stand-in for the Unity engine (UnityEngine): Animator. Plain state holder: keeps the played state and the parameters, no animation;
// of the clips the scene gives it, the playing one only sends its events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        string state = "";
        float stateTime;
        [System.NonSerialized] AnimationClip playing;
        [System.NonSerialized] float clipTime;

        public float speed { get; set; } = 1f;
        /// The controller's clips, as the scene sets them: the one held by a set bool plays, else the one held by none.
        public readonly List<AnimationClip> clips = new List<AnimationClip>();

        // Each frame the playing clip advances (looping); each event whose time it crosses is sent to the object by name.
        void Update()
        {
            var clip = clips.Find(c => c.whileBool != "" && GetBool(c.whileBool)) ?? clips.Find(c => c.whileBool == "");
            if (clip != playing) { playing = clip; clipTime = 0f; }
            if (clip == null || clip.length <= 0f) return;
            float from = clipTime;
            clipTime += Time.deltaTime * speed;
            foreach (var e in clip.events)
                for (float at = e.time; at < clipTime; at += clip.length)
                    if (at >= from) gameObject.SendMessage(e.functionName, e.parameter);
            while (clipTime >= clip.length) clipTime -= clip.length;
        }

        void OnDisable() { playing = null; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, stateTime);

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    /// A looping clip: its length in seconds, the bool parameter that holds its state (empty: the entry state), its events.
    public class AnimationClip : Object
    {
        public float length = 1f;
        public string whileBool = "";
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public object parameter;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }

        public float normalizedTime { get; }

        public bool IsName(string name) =>
            state != null && state.Length > 0 && (name == state || name.EndsWith("." + state));
    }
}
