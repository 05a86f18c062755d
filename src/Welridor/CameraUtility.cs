using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// A live camera feed that can be switched between the front and back cameras.
    /// </summary>
    public class CameraUtility
    {
        public WebCamTexture Feed { get; private set; }

        /// <summary>
        /// Starts the feed on the device's default camera.
        /// </summary>
        public void Run()
        {
            Feed = new WebCamTexture();
            Feed.Play();
        }

        public bool OpenFront()
        {
            return Open(true);
        }

        public bool OpenBack()
        {
            return Open(false);
        }

        // Moves the running feed to the first camera facing that way; false when there is none.
        bool Open(bool frontFacing)
        {
            foreach (var device in WebCamTexture.devices)
            {
                if (device.isFrontFacing != frontFacing)
                    continue;

                if (Feed.deviceName != device.name)
                {
                    Feed.Stop();
                    Feed.deviceName = device.name;
                    Feed.Play();
                }
                return true;
            }

            return false;
        }
    }
}
