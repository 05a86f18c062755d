/*
 * Keeps a pitch angle that input scripts add to through Input, and applies it each frame as the
 * negative X rotation, leaving Y and Z as they are.
 */
using UnityEngine;
namespace Welridor
{
    public class CameraRotator : MonoBehaviour
    {
        public float maxAngle;
        public float minAngle;

        public float currAngle;

        void Start()
        {
            currAngle = 0.0f;
        }

        void Update()
        {
            // Clamping the stored value stops extra input from building up past the limits, so
            // reversing direction responds at once.
            currAngle = Mathf.Clamp(currAngle, minAngle, maxAngle);
            transform.localEulerAngles = new Vector3(-currAngle, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }

        public void Input(float delta)
        {
            currAngle += delta;
        }

    }
}
