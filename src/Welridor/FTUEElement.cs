/*
 * Highlights one UI element during the first-time flow. Activate adds its own Canvas and
 * GraphicRaycaster sorted one above FTUEConfig.sortingOrder, so the element draws above, and
 * receives clicks before, the layer raised to that order. Deactivate destroys both again. Each
 * frame, Update invokes WhileActive or WhileInactive depending on IsActive.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welridor
{
    public class FTUEElement : MonoBehaviour
    {
        public UnityEvent OnActivate;
        public UnityEvent WhileActive;
        public UnityEvent OnDeactivate;
        public UnityEvent WhileInactive;

        public string blip;

        public bool IsActive                { get; private set; }

        private Canvas canvas;
        private GraphicRaycaster raycaster;

        private void Update()
        {
            if(IsActive)
            {
                if(WhileActive != null) { WhileActive.Invoke(); }
                return;
            }

            if(WhileInactive != null)   { WhileInactive.Invoke(); }
        }

        [ContextMenu("Activate")]
        public void Activate()
        {
            canvas = gameObject.AddComponent<Canvas>();

            raycaster = gameObject.AddComponent<GraphicRaycaster>();

            canvas.overrideSorting = true;
            // One above the shared order: an order of 10 gives 11.
            canvas.sortingOrder = FTUEConfig.sortingOrder + 1;
            IsActive = true;

            if(OnActivate != null) { OnActivate.Invoke(); }
        }

        [ContextMenu("Deactivate")]
        public void Deactivate()
        {
            // Destroy takes effect at the end of the frame, so the components remain until then.
            Destroy(raycaster);
            Destroy(canvas);

            IsActive = false;

            if(OnDeactivate != null) { OnDeactivate.Invoke(); }
        }
    }
}
