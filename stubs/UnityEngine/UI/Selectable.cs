// Stands in for the Unity engine: UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup, Slider and InputField (the controls; a click arrives as IPointerClickHandler.OnPointerClick).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Invokes onClick when the button is active, enabled and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable)
                return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; value.toggles.Add(this); }
        }

        /// <summary>
        /// Setting a different value fires onValueChanged with it; the same value does nothing. In a
        /// group, the toggle on stays on until another one turns on (allowSwitchOff off).
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value || m_Group == null)
                    Set(value);
            }
        }

        internal void Set(bool value)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (value && m_Group != null)
                m_Group.NotifyToggleOn(this);
            onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// Flips isOn when the toggle is active, enabled and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable)
                return;
            isOn = !isOn;
        }
    }

    /// <summary>
    /// Tabs: turning one toggle of the group on turns the others off (their onValueChanged fires).
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles)
                if (other != toggle)
                    other.Set(false);
        }

        // As Unity's ToggleGroup when it starts (EnsureValidState): of the toggles on, the first stays on.
        void Start()
        {
            Toggle first = toggles.Find(t => t.isOn);
            if (first != null)
                NotifyToggleOn(first);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>
        /// Changing a bound clamps the value again (firing onValueChanged if that changes it).
        /// </summary>
        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue == value)
                    return;
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue == value)
                    return;
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        /// <summary>
        /// Clamped to [minValue, maxValue]; onValueChanged fires when the value actually changes.
        /// </summary>
        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        /// <summary>
        /// The value as a fraction of [minValue, maxValue] (0 when the bounds are equal).
        /// </summary>
        public float normalizedValue
        {
            get
            {
                if (minValue == maxValue)
                    return 0f;
                return Mathf.Clamp01((value - minValue) / (maxValue - minValue));
            }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
