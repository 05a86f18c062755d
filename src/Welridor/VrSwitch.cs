/*
 * Switches between a VR and a non-VR camera and loads the matching XR device. VR starts only after
 * the user confirms in a dialog, and Escape leaves it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.XR;

namespace Welridor
{
    public class VrSwitch : MonoBehaviour
    {
        public GameObject vrCamera;
        public GameObject nonVRCamera;

        public void SwitchToVr()
        {
            ConfirmationBox.Instance.Show("Want to switch to VR?", (success) =>
            {
                if (success)
                {
                    // The cameras swap at once, while the device loads over the next frame.
                    vrCamera.SetActive(true);
                    nonVRCamera.SetActive(false);
                    StartCoroutine(LoadDevice("cardboard", true));
                }
                else
                {
                    return;
                }
            });

        }

        public void SwitchOutOfVr()
        {
            vrCamera.SetActive(false);
            nonVRCamera.SetActive(true);
            StartCoroutine(LoadDevice("none", false));
        }

        void Update()
        {
            // Runs the exit path on every Escape press, even outside VR.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SwitchOutOfVr();
            }
        }

        IEnumerator LoadDevice(string deviceName, bool vrMode)
        {
            // LoadDeviceByName takes effect on the next frame, so XR is enabled or disabled only
            // after yielding once.
            XRSettings.LoadDeviceByName(deviceName);
            yield return null;
            XRSettings.enabled = vrMode;
        }
    }
}
