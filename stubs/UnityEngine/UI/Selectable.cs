// Stand-in for the Unity engine (UnityEngine.UI: Selectable, Button, Toggle, InputField, Dropdown): their values and events; a tap comes from the host.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        // The target graphic, or the object's own Image when none was set.
        public Image image
        {
            get { return targetGraphic as Image ?? GetComponent<Image>(); }
            set { targetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // A change runs onValueChanged.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        private string _text = "";

        public LineType lineType { get; set; }
        public Text textComponent { get; set; }
        public bool readOnly { get; set; }

        // The text is shown in its text component.
        public string text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                if (textComponent != null)
                    textComponent.text = _text;
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        private int _value;

        public Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();

        // The chosen option's text is shown in the caption.
        public int value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (captionText != null && value >= 0 && value < options.Count)
                    captionText.text = options[value].text;
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
                this.options.Add(new OptionData(option));
            value = _value;
        }
    }
}
