/*
 * Turns a UI element about its z axis to face the pointer while it is pressed or dragged. Pointer
 * and drag handlers set or clear doRotate, and Update rotates the element each frame while it is
 * set. OnDrag reports the angle through onValueChanged while the parent ScrollRect is switched
 * off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRotation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] private Camera cam;
    private ScrollRect scrollViewToDisable;
    /// <summary>
    /// Depth passed to ScreenToWorldPoint as the z of the mouse position, which sets how far in
    /// front of cam the pointer is placed in world space.
    /// </summary>
    [SerializeField] private float distanceFromCam;
    private Vector3 pointerPosition;
    public bool doRotate;
    public KnobRotationEvent onValueChanged = new KnobRotationEvent();

    private void Awake()
    {
        // Looked up once here; the drag handlers disable it so that dragging the knob does not
        // also scroll the view.
        scrollViewToDisable = GetComponentInParent<ScrollRect>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        doRotate = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        doRotate = false;
    }

    public float GetCurrentAngle()
    {
        float angle = transform.localRotation.eulerAngles.z;
        if (angle < 0)
        {
            angle = 360 - angle;
        }
        return angle;
    }

    public void ResetAngle()
    {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    private void Update()
    {
        // Rotation follows the pointer every frame while doRotate is set. Lifting the pointer
        // clears it.
        if (!doRotate) return;

        // Rotation of UI Element
        Vector3 mousePosition = Input.mousePosition;
        mousePosition.z = distanceFromCam;
        pointerPosition = cam.ScreenToWorldPoint(mousePosition);

        Vector3 direction = pointerPosition - transform.position;
        // Atan2 gives the pointer's bearing from the x axis, and subtracting 90 measures it from
        // straight up. With the pointer directly above, 90 - 90 = 0, so z stays 0. With the
        // pointer to the right, 0 - 90 = -90, so z becomes 90.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;

        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
    }

    public void OnDrag(PointerEventData eventData)
    {
        doRotate = true;
        scrollViewToDisable.enabled = false;
        if (onValueChanged != null)
            onValueChanged.Invoke(GetCurrentAngle());
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        doRotate = true;
        scrollViewToDisable.enabled = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        doRotate = false;
        scrollViewToDisable.enabled = true;
    }

    public class KnobRotationEvent : UnityEngine.Events.UnityEvent<float> { }
}
