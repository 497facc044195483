// Stand-in for the Unity engine (UnityEngine): audio (AudioSource, AudioClip). Nothing is heard; each play/stop is printed as a "[sound]" line.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get => _volume; set => _volume = Math.Clamp(value, 0f, 1f); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        // Playing until the clip's length (at this pitch) has passed in real time, or for ever when looping.
        public bool isPlaying =>
            playing && clip != null && (loop || (Time.unscaledTime - startedAt) * Math.Abs(pitch) < clip.length);

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Time.unscaledTime;
            Engine.Log("[sound] play " + clip.name + " (" + gameObject.name + ")" + (loop ? " loop" : "") + (mute || volume == 0f ? " muted" : ""));
        }

        public void Stop()
        {
            if (clip != null) Engine.Log("[sound] stop " + clip.name + " (" + gameObject.name + ")");
            playing = false;
        }


    }
}
