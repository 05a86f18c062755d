/*
 * Moves the camera around a target on a horizontal circle set by yaw and distance, easing toward
 * that point each frame while facing the target. UpdateYaw and UpdateDistance change those values.
 */
using UnityEngine;

namespace Welridor
{
    public class CameraOrbiter : MonoBehaviour
    {
        public Transform target;

        public float yaw;

        public float minDistance;

        public float maxDistance;

        public float distance = 5f;

        public float rotationRate = 10f;

        public float zoomRate = 3f;


        private void Update()
        {
            float degToRad = Mathf.Deg2Rad;

            // With yaw 0 and distance 5 the offset is (5,0,0). With yaw 90 it is about (0,0,5).
            // Height always matches the target.
            Vector3 orbitDelta = new Vector3(distance * Mathf.Cos(degToRad * yaw), 0, distance * Mathf.Sin(degToRad * yaw));

            // The camera moves only a fraction of the way each frame, Time.deltaTime*rotationRate,
            // so it trails the orbit point smoothly.
            transform.position = Vector3.Lerp(transform.position, target.position + orbitDelta, Time.deltaTime * rotationRate);

            transform.LookAt(target);
        }

        public void UpdateYaw(float delta)
        {
            yaw += delta;
        }

        /// <summary>
        /// The target is clamped, but distance only moves part of the way toward it on each call.
        /// </summary>
        public void UpdateDistance(float delta)
        {
            float targetDist = distance + delta;

            targetDist = Mathf.Clamp(targetDist, minDistance, maxDistance);

            distance = Mathf.Lerp(distance, targetDist, Time.deltaTime * zoomRate);
        }
    }
}
