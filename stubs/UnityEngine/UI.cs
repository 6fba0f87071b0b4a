// Part of the plain stand-in of Unity (see README): the UI controls that the scripts and the host use.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue here leaves the stored value as it is; Unity clamps it
        /// again into the new range.
        /// </summary>
        public float minValue;
        public float maxValue = 1;
        private float current;

        // kept within min and max; a change calls the listeners
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class Toggle : Behaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on = true;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (value != on)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [NonSerialized] public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        private int selected;

        // what the closed dropdown shows
        public string shownValue { get; private set; } = "";

        public int value
        {
            get { return selected; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v != selected)
                {
                    selected = v;
                    RefreshShownValue();
                    onValueChanged.Invoke(v);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions)
        {
            // Unlike Unity, which refreshes the shown text after adding, this leaves shownValue
            // unchanged until RefreshShownValue or a change of value, so after ClearOptions then
            // AddOptions it stays empty.
            foreach (string text in newOptions)
            {
                options.Add(new OptionData { text = text });
            }
        }

        public void RefreshShownValue()
        {
            shownValue = options.Count > 0 ? options[selected].text : "";
        }
    }
}
