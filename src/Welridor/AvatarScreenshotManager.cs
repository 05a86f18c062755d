/*
 * A singleton screen that hands an avatar texture back to whoever opened it. Open stores the
 * callback, Use passes it helper.Get(), and Cancel passes null. Open must run first, because the
 * callback is not null-checked.
 */
#region

using System;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Welridor
{
    public class AvatarScreenshotManager : MonoBehaviour
    {
        public GameObject useButton;

        public GameObject cancelButton;

        public AvatarScreenshotHelper helper;

        private Action<Texture2D> m_Callback;

        public static AvatarScreenshotManager Instance { get; private set; }

        /// <summary>
        /// The most recently awakened instance becomes Instance.
        /// </summary>
        private void Awake()
        {
            Instance = this;
        }

        public void Open(Action<Texture2D> callback)
        {
            m_Callback = callback;
        }

        public void Use()
        {
            m_Callback(helper.Get());
        }

        public void Cancel()
        {
            m_Callback(null);
        }
    }
}
