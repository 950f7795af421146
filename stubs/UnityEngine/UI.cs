// Stand-in for the Unity engine (UnityEngine.UI): images, texts, buttons, sliders and toggles with their events.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Stand-in only: a click, ignored unless the button is active, enabled and interactable.
        public bool Click()
        {
            if (destroyed || !isActiveAndEnabled || !interactable)
            {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min;
        private float max = 1f;
        private bool whole;
        private float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return min; }
            set { min = value; Apply(current); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Apply(current); }
        }

        public bool wholeNumbers
        {
            get { return whole; }
            set { whole = value; Apply(current); }
        }

        public float value
        {
            get { return current; }
            set { Apply(value); }
        }

        private void Apply(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole)
            {
                v = Mathf.Round(v);
            }
            if (v != current)
            {
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                // No toggle group is consulted, unlike Unity's Toggle, which also notifies its
                // group and can force itself back on when the group forbids switching all off.
                if (value != on)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
