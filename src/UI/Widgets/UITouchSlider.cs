using System;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>A slider the player touches; the owner hears the touched value and draws what it decides (or the slider follows the touch when Move).</summary>
    public class UITouchSlider : MonoBehaviour
    {
        [SerializeField] private Slider m_slider;

        public bool Move { get; set; }

        public event Action<float> OnChangedValue;

        public void SetValue(float value) { m_slider.value = value; }

        public void OnTouch(float value)
        {
            if (Move)
                SetValue(value);

            if (OnChangedValue != null)
                OnChangedValue(value);
        }
    }
}
