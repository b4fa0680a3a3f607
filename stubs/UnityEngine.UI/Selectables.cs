// Stand-in for Unity's UI package (UnityEngine.UI): Selectable, Button, Toggle and Slider with
// their events. Setting a Toggle's isOn or a Slider's value fires onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only state is kept here: Unity's transitions, navigation, toggle groups, Slider's
    /// wholeNumbers rounding and its maxValue property are absent.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        // Host-side (not Unity's API): a click; ignored, returning false, when the button is
        // inactive, disabled or not interactable.
        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            m_OnClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float locValue = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value != locValue)
                {
                    m_Value = locValue;
                    m_OnValueChanged.Invoke(locValue);
                }
            }
        }
    }
}
