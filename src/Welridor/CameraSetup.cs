/*
 * Acts as a scene-wide handle for two cameras. It switches which Camera component renders, and
 * eases the primary camera's local yaw toward 2 degrees in full mode or −25 in half mode.
 */
using UnityEngine;
namespace Welridor
{
    public class CameraSetup : MonoBehaviour
    {
        public static CameraSetup Instance { get; private set; }

        public GameObject secondaryCamera;
        public GameObject primaryCamera;

        public float angle;
        public float rate = 10f;

        public bool isFull = true;

        private void Awake()
        {
            // If several instances exist, the last one to run Awake becomes Instance.
            Instance = this;
            SetToFull();
        }

        void Update()
        {
            float nextAngle = isFull ? 2 : -25;
            // Easing tied to frame time: each frame closes Time.deltaTime * rate of the remaining
            // gap. Example: rate 10 at 0.016 s moves 16% of the way; a factor of 1 or more makes
            // Lerp snap to the target.
            angle = Mathf.Lerp(angle, nextAngle, Time.deltaTime * rate);
            primaryCamera.transform.localEulerAngles = new Vector3(primaryCamera.transform.localEulerAngles.x, angle, primaryCamera.transform.localEulerAngles.z);
        }

        [ContextMenu("Half")]
        public void SetToHalf()
        {
            isFull = false;
        }

        [ContextMenu("Full")]
        public void SetToFull()
        {
            isFull = true;
        }

        public void EnableSecondaryCamera()
        {
            // Only the Camera components are toggled, so both GameObjects stay active and each
            // must carry a Camera.
            secondaryCamera.GetComponent<Camera>().enabled = true;
            primaryCamera.GetComponent<Camera>().enabled = false;
        }

        public void EnablePrimaryCamera()
        {
            secondaryCamera.GetComponent<Camera>().enabled = false;
            primaryCamera.GetComponent<Camera>().enabled = true;
        }

    }
}
