using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Welridor.Clothes
{
    /// <summary>
    /// A round colour wheel: pressing or dragging on it picks the hue from the angle around its
    /// centre and the saturation from the distance to it, then raises OnChanged.
    /// </summary>
    public class ColorWheelUI : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public UnityEvent<Color> OnChanged = new UnityEvent<Color>();

        public Color Col { get; private set; } = Color.white;

        public void OnPointerDown(PointerEventData eventData)
        {
            Pick(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Pick(eventData);
        }

        void Pick(PointerEventData eventData)
        {
            var rectTransform = GetComponent<RectTransform>();
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out local))
                return;

            // Measured from the wheel's centre; the wheel fills the width of the rect.
            var offset = local - rectTransform.rect.center;
            float hue = Mathf.Atan2(offset.y, offset.x) / (2 * Mathf.PI);
            if (hue < 0) hue += 1;
            float saturation = Mathf.Clamp01(offset.magnitude / (rectTransform.rect.width * 0.5f));

            Col = Color.HSVToRGB(hue, saturation, 1);
            OnChanged.Invoke(Col);
        }
    }
}
