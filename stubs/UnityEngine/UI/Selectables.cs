// Stand-in for the Unity engine (not Unity's code): UnityEngine.UI controls (Selectable, Button, Slider, Toggle).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Graphic _targetGraphic;

        public bool interactable { get => _interactable; set => _interactable = value; }

        // Falls back to a Graphic on the same object, as the editor wires it when the control is added.
        public Graphic targetGraphic
        {
            get { if (_targetGraphic == null) _targetGraphic = GetComponent<Graphic>(); return _targetGraphic; }
            set => _targetGraphic = value;
        }

        public Image image { get => targetGraphic as Image; set => _targetGraphic = value; }

        public virtual bool IsInteractable() => _interactable;

        // Whether a click through UIHost reaches this control, and what it does to it.
        internal virtual bool TakesClicks => false;
        internal virtual void HostClick() { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }

        internal override bool TakesClicks => true;
        internal override void HostClick() => _onClick?.Invoke();
    }

    public class Slider : Selectable
    {
        [SerializeField] private float _minValue = 0f;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value = 0f;

        public float minValue { get => _minValue; set { if (_minValue == value) return; _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { if (_maxValue == value) return; _maxValue = value; Set(_value); } }
        public float value { get => _value; set => Set(value); }

        private void Set(float input)
        {
            float lo = Math.Min(_minValue, _maxValue), hi = Math.Max(_minValue, _maxValue);
            float v = input < lo ? lo : input > hi ? hi : input;
            _value = v;
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] private bool _isOn = true;

        public bool isOn { get => _isOn; set => _isOn = value; }

        internal override bool TakesClicks => true;
        internal override void HostClick() => isOn = !isOn;
    }
}
