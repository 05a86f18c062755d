/*
 * Shows the blocker object when cloth creation starts. Exiting through the dialog asks for
 * confirmation first, and only on a yes closes every window and hides the blocker.
 */
using UnityEngine;
using Welridor;
using Welridor.Clothes;

namespace Welridor.Clothes
{
    public class ClothCreateManager : MonoBehaviour
    {
        public GameObject blocker;

        public void OnClothCreateEnter()
        {
            blocker.SetActive(true);
        }

        public void ONClothCreateExit()
        {
            ConfirmationBox.Instance.Show("Are you sure to want to exit Cloth Creation", (success) =>
            {
                if (success)
                {
                    Window.CloseAll();
                    ExitClothCreate();
                }
            });
        }

        /// <summary>
        /// Hides the blocker directly, with no confirmation and without closing windows.
        /// </summary>
        public void ExitClothCreate()
        {
            blocker.SetActive(false);
        }
    }
}
