// Stand-in for Unity's UnityEngine.UI controls (Button, Toggle, ToggleGroup, InputField, Slider, Scrollbar, Dropdown,
// ScrollRect): their values and events, fired as Unity fires them; for running the game's code outside Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        public bool interactable { get; set; } = true;

        // A press selects the control, as in Unity.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any mouse button selects here; Unity reacts to the left button only, and selects
            // through the current EventSystem.
            if (IsInteractable())
            {
                eventData.selectedObject = gameObject;
            }
        }

        public virtual bool IsInteractable()
        {
            // Unity also returns false when an enclosing CanvasGroup disallows interaction; here
            // only the interactable flag counts.
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any mouse button clicks here; Unity's Button responds to the left button only.
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        protected override void OnEnable()
        {
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        // In a group that does not allow all off, the last toggle on stays on (and still reports).
        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, any mouse button toggles here, whereas Unity responds to the left
            // button only.
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        // As Unity: with switching off not allowed, the first toggle is turned on if none is.
        protected override void Start()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unity throws when the toggle is null or not registered in this group; this stub
            // accepts any toggle and turns off every other member.
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.Set(false, sendCallback);
                }
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        /// <summary>
        /// Nothing in this stub invokes onEndEdit; Unity fires it when the user finishes editing
        /// the field.
        /// </summary>
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text != value)
                {
                    m_Text = value;
                    onValueChanged.Invoke(m_Text);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public bool wholeNumbers { get; set; }

        // Changing a bound clamps the value anew, reporting the change.
        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public float value
        {
            get { return wholeNumbers ? (float)Math.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (wholeNumbers)
            {
                clamped = (float)Math.Round(clamped);
            }
            if (m_Value != clamped)
            {
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        public ScrollEvent onValueChanged { get; } = new ScrollEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_Value != clamped)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        // Kept within the options; an empty list keeps the value as it is.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value != m_Value && options.Count > 0)
                {
                    m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                    onValueChanged.Invoke(m_Value);
                }
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string text in texts)
            {
                options.Add(new OptionData(text));
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }
}
