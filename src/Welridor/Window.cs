using System.Collections.Generic;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// A screen that is shown by activating its object. Open windows are tracked so CloseAll can
    /// close every one of them.
    /// </summary>
    public class Window : MonoBehaviour
    {
        private static readonly List<Window> openWindows = new List<Window>();

        public bool isOpen { get; private set; }

        /// <summary>
        /// The object is active before OnWindowOpen runs, so the hook can start coroutines.
        /// </summary>
        public void OpenWindow()
        {
            gameObject.SetActive(true);
            isOpen = true;
            if (!openWindows.Contains(this)) openWindows.Add(this);
            OnWindowOpen();
        }

        public void CloseWindow()
        {
            isOpen = false;
            openWindows.Remove(this);
            OnWindowClose();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Windows destroyed with their scene are dropped instead of closed.
        /// </summary>
        public static void CloseAll()
        {
            foreach (var window in openWindows.ToArray())
            {
                if (window == null)
                    openWindows.Remove(window);
                else
                    window.CloseWindow();
            }
        }

        public virtual void OnWindowOpen()
        {
        }

        public virtual void OnWindowClose()
        {
        }
    }
}
