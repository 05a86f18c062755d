/*
 * Drives the camera from keyboard and axis input on every platform except Android and iOS. Q and E
 * zoom through the orbiter, the horizontal axis yaws it, and the vertical axis both lifts the
 * pivot and pitches the rotator, split by how far the camera is zoomed in.
 */
using Welridor.Clothes;
using UnityEngine;
namespace Welridor
{
    public class KeyboardCameraInput : MonoBehaviour
    {
        [SerializeField]
        private CameraOrbiter orbiter;

        [SerializeField]
        private CameraRotator rotator;

        [SerializeField]
        private Transform pivot;

        public float zoomSensitivity;
        public float liftSensitivity;
        public float rotationSensitivity;
        public float VecticalMin = 0.6f;
        public float VecticalMax = 1.8f;

        private void Update()
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                return;

            float inputDistance = 0.0f;

            // Q is checked first, so holding both keys zooms as Q.
            if (Input.GetKey(KeyCode.Q))
                inputDistance = 1.0f;
            else if (Input.GetKey(KeyCode.E))
                inputDistance = -1.0f;

            // The value is 1 at minDistance and 0 at maxDistance. Example: min 1, max 5 and
            // distance 2 give 0.75, so vertical input lifts at 75% and pitches at 25%.
            float normalizeDistance = (orbiter.maxDistance - orbiter.distance) / (orbiter.maxDistance - orbiter.minDistance);

            pivot.position += Vector3.up * normalizeDistance * liftSensitivity * Time.deltaTime * Input.GetAxis("Vertical");
            // Keeps the pivot height between VecticalMin and VecticalMax after the lift.
            pivot.position = new Vector3(pivot.position.x, Mathf.Clamp(pivot.position.y, VecticalMin, VecticalMax), pivot.position.z);

            // update rotation
            orbiter.UpdateYaw(Input.GetAxis("Horizontal") * rotationSensitivity);
            rotator.Input(Input.GetAxis("Vertical") * rotationSensitivity * (1.0f - normalizeDistance));

            // update distacne
            orbiter.UpdateDistance(inputDistance * Time.deltaTime * zoomSensitivity);
        }

        public void onEventOpen()
        {
            // 1.25 lies inside the default height range.
            pivot.position = new Vector3(pivot.position.x, 1.25f, pivot.position.z);
        }
    }
}
