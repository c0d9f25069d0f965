// Stand-in for the Unity engine (not Unity's code): TMPro text components (TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_Dropdown).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    // Text is kept as set (rich-text tags included); nothing is rendered.
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";

        public virtual string text { get => _text; set => _text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Password }

        [SerializeField] private string _text = "";
        [SerializeField] private ContentType _contentType = ContentType.Standard;
        [NonSerialized] private int _caretPosition;

        public string text { get => _text; set => _text = value ?? ""; }
        public ContentType contentType { get => _contentType; set => _contentType = value; }

        public int caretPosition
        {
            get => Math.Min(_caretPosition, _text.Length);
            set => _caretPosition = value < 0 ? 0 : Math.Min(value, _text.Length);
        }

        // The label would be redrawn here; there is no label to draw.
        public void ForceLabelUpdate() { }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;
            public OptionData() { }
            public OptionData(string text) { _text = text; }
            public string text { get => _text; set => _text = value; }
        }

        [SerializeField] private int _value;
        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options { get => _options; set => _options = value; }
        public DropdownEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }

        // With options present the value is kept within them; with none it is taken as given.
        public int value
        {
            get => _value;
            set
            {
                int v = value;
                if (_options != null && _options.Count > 0) v = Math.Clamp(v, 0, _options.Count - 1);
                if (v == _value) return;
                _value = v;
                _onValueChanged?.Invoke(v);
            }
        }

        // The caption would show options[value]; nothing is drawn.
        public void RefreshShownValue() { }
    }
}
