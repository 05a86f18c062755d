using System;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Receives images other apps share into this one.
    /// </summary>
    public class ExternalIntent : MonoBehaviour
    {
        public event Action<Texture2D> OnRecievedImage;

        /// <summary>
        /// The OS hands a shared image over as a file path; an unreadable file raises nothing.
        /// </summary>
        public void Receive(string path)
        {
            ImageLoader.New().Load(path, tex =>
            {
                if (tex != null)
                    OnRecievedImage?.Invoke(tex);
            });
        }
    }
}
