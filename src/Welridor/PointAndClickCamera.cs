using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    /// <summary>
    /// A camera view: Launch shows the live feed, the shutter hands the current frame to the
    /// callback and cancel hands null; either closes the view.
    /// </summary>
    public class PointAndClickCamera : MonoBehaviour
    {
        [SerializeField] RawImage display;
        [SerializeField] Button shutterButton;
        [SerializeField] Button cancelButton;

        CameraUtility m_Camera;
        Action<Texture2D> m_Callback;

        void Awake()
        {
            shutterButton.onClick.AddListener(() => Close(m_Camera.Feed.GetFrame()));
            cancelButton.onClick.AddListener(() => Close(null));
        }

        public void Launch(Action<Texture2D> callback)
        {
            m_Callback = callback;
            gameObject.Show();

            m_Camera = new CameraUtility();
            m_Camera.Run();
            display.texture = m_Camera.Feed;
        }

        public bool OpenFront()
        {
            return m_Camera.OpenFront();
        }

        public bool OpenBack()
        {
            return m_Camera.OpenBack();
        }

        void Close(Texture2D frame)
        {
            m_Camera.Feed.Stop();
            gameObject.Hide();
            m_Callback?.Invoke(frame);
        }
    }
}
