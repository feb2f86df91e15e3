/*
 * Checks for Escape every frame in Update. GetKeyDown is true only on the frame of the press, so
 * each press raises OnBackPressedCallback once for all subscribers.
 */
using System;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>Turns the device's back button (Escape) into OnBackPressedCallback.</summary>
    public class SystemManager : TMonoSingleton<SystemManager>
    {
        public event Action OnBackPressedCallback;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && OnBackPressedCallback != null)
                OnBackPressedCallback();
        }
    }
}
