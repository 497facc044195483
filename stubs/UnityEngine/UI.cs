// Stand-in for the Unity engine (UnityEngine.UI): UI components (Text, Image, Button, Toggle, ToggleGroup, Scrollbar) and CanvasGroup. Plain state holders, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = Math.Clamp(value, 0f, 1f); }
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        /// <summary>
        /// Nothing in this stub invokes onClick; Unity's Button invokes it on a pointer click or
        /// submit while interactable.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool _isOn;
        ToggleGroup _group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get => _group; set => SetToggleGroup(value, true); }
        public bool isOn { get => _isOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && isActiveAndEnabled)
            {
                if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(_isOn);
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (_group != null) _group.UnregisterToggle(this);
            if (setMemberValue) _group = newGroup;
            if (newGroup != null && isActiveAndEnabled)
            {
                newGroup.RegisterToggle(this);
                if (_isOn) newGroup.NotifyToggleOn(this);
            }
        }

        void OnEnable() { SetToggleGroup(_group, false); }
        void OnDisable() { SetToggleGroup(null, false); }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }
        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float _value, _size = 0.2f;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public float size { get => _size; set => _size = Math.Clamp(value, 0f, 1f); }

        public float value
        {
            get => _value;
            set
            {
                float v = Math.Clamp(value, 0f, 1f);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
