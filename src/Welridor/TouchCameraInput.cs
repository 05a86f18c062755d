/*
 * Mobile counterpart of the keyboard controls. A one-finger drag yaws the orbiter with its
 * horizontal motion, and lifts the pivot and pitches the rotator with its vertical motion. A
 * two-finger pinch zooms. Touches are ignored while the first finger is over UI or a UI element is
 * selected. The drag methods need exactly one touch and the pinch exactly two, so in any frame
 * only one of the two gestures acts.
 */
using Welridor.Clothes;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Welridor
{
    public class TouchCameraInput : MonoBehaviour
    {
        [SerializeField]
        private CameraOrbiter orbiter;

        [SerializeField]
        private CameraRotator rotator;

        [SerializeField]
        private Transform pivot;

        public float rotationSensitivity = 0.1f;
        public float zoomSensitivity = 0.033f;
        public float liftSensitivity = 2.0f;
        public float VecticalMin = 0.6f;
        public float VecticalMax = 1.8f;

        private void Update()
        {
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
                return;

            if (Input.touchCount == 0)
                return;

            // EventSystem.current must exist here, and only the first touch is tested against the
            // UI.
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                return;

            if (EventSystem.current.currentSelectedGameObject != null)
                return;

            UpdateYaw();
            UpdateRotation();
            UpdateDistance();
        }

        private void UpdateYaw()
        {
            if (Input.touchCount != 1)
                return;

            Touch touch = Input.GetTouch(0);

            // Negated, so a drag to the right passes a negative yaw.
            orbiter.UpdateYaw(-touch.deltaPosition.x * rotationSensitivity);
        }

        private void UpdateRotation()
        {
            if (Input.touchCount != 1)
                return;

            Touch touch = Input.GetTouch(0);

            float normalizeDistance = (orbiter.maxDistance - orbiter.distance) / (orbiter.maxDistance - orbiter.minDistance);

            // The lift scales by how close the camera is, while the pitch below is not scaled by
            // distance. Example: 10 px up, sensitivity 2, a 0.016 s frame and normalizeDistance
            // 0.5 raise the pivot by 0.16.
            pivot.position += Vector3.up * normalizeDistance * liftSensitivity * Time.deltaTime * touch.deltaPosition.y;
            pivot.position = new Vector3(pivot.position.x, Mathf.Clamp(pivot.position.y, VecticalMin, VecticalMax), pivot.position.z);

            // update rotation
            rotator.Input(touch.deltaPosition.y * rotationSensitivity);
        }

        private void UpdateDistance()
        {
            if (Input.touchCount != 2)
                return;

            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);

            Vector2 touch0Now = touch0.position;
            // The previous positions come from subtracting this frame's movement.
            Vector2 touch0Prev = touch0.position - touch0.deltaPosition;
            Vector2 touch1Now = touch1.position;
            Vector2 touch1Prev = touch1.position - touch1.deltaPosition;

            float prevDiff = (touch0Prev - touch1Prev).magnitude;
            float diff = (touch0Now - touch1Now).magnitude;

            // Positive when the fingers close and negative when they spread. Example: spreading
            // from 200 to 260 px gives −60, passed on as −1.98 at the default sensitivity.
            float delta = prevDiff - diff;

            // update distance
            orbiter.UpdateDistance(delta * zoomSensitivity);
        }

        public void OnContestEnter()
        {
            // Same reset height as the keyboard script's onEventOpen.
            pivot.position = new Vector3(pivot.position.x, 1.25f, pivot.position.z);
        }
    }
}
