/*
 * Popup that returns the user's choice of AddClothMode to a caller. OpenPopup stores the callback
 * and opens the window, and each Select method passes one mode to it and then closes the window.
 */
using System;
using UnityEngine;
using Action = System.Action;

namespace Welridor
{
    public class AddClothModePopUp : Window
    {
        /// <summary>
        /// Set only by OpenPopup, so a Select method must not run before OpenPopup has been called.
        /// </summary>
        private Action<AddClothMode> m_Callback;

        public void OpenPopup(Action<AddClothMode> callback)
        {
            this.m_Callback = callback;
            this.OpenWindow();
        }

        public void SelectUploadMode()
        {
            this.m_Callback.Invoke(AddClothMode.Upload);
            this.CloseWindow();
        }

        public void SelectCreateMode()
        {
            this.m_Callback.Invoke(AddClothMode.Create);
            this.CloseWindow();
        }

        public void SelectNone()
        {
            this.m_Callback.Invoke(AddClothMode.None);
            this.CloseWindow();
        }
    }
}
