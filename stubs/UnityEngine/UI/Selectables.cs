// Stand-in for Unity's UI controls: value semantics and change events only, no input handling or layout.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        /// <summary>
        /// Does nothing here, whereas Unity's Select makes this control the event system's current
        /// selection.
        /// </summary>
        public void Select() { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float _value, _minValue, _maxValue = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get { return _minValue; } set { _minValue = value; this.value = _value; } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; this.value = _value; } }
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, _minValue, _maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetValueWithoutNotify(float input)
        {
            float v = Mathf.Clamp(input, _minValue, _maxValue);
            _value = wholeNumbers ? Mathf.Round(v) : v;
        }
    }

    public class Toggle : Selectable
    {
        bool _isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return _isOn; }
            set { if (value == _isOn) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
        }

        int _value;
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get { return _value; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == _value) return;
                _value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = _value < options.Count ? options[_value].text : "";
        }

        public void ClearOptions() { options.Clear(); _value = 0; RefreshShownValue(); }
        public void AddOptions(List<OptionData> newOptions) { options.AddRange(newOptions); RefreshShownValue(); }
    }

    public class InputField : Selectable
    {
        string _text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public string text { get { return _text; } set { _text = value ?? ""; } }

        /// <summary>
        /// Does nothing here, whereas Unity's ActivateInputField gives the field focus so it takes
        /// typed text.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition = new Vector2(0, 1);
    }
}
