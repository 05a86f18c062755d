/*
 * Shows a confirmation window listing what a cart entry costs and reports the user's choice to a
 * callback, closing the window before that callback runs. The callback is supplied through
 * OpenPanel. TryPurchaseCloth does the actual purchase through CurrencyAPI, shows an alert with
 * the outcome and, on success, moves the entry from the cart to the wardrobe.
 */
using Welridor.Currency;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    public class ItemizedBill : Window
    {
        /// <summary>
        /// Reassigned in every Awake, so the last instance to wake is the one referenced.
        /// </summary>
        public static ItemizedBill instance;
        public Text text;
        public Button DoneButton;
        public Button CancelButton;

        private Action<bool> m_Callback;

        private void Awake()
        {
            instance = this;
            DoneButton.onClick.AddListener(() =>
            {
                CloseWindow();
                m_Callback?.Invoke(true);
            });
            CancelButton.onClick.AddListener(() =>
            {
                CloseWindow();
                m_Callback?.Invoke(false);
            });
        }

        [ContextMenu("writeBill")]
        public void WriteBill(CartEntry cartEntry)
        {
            // Fixed amounts are added up: a graphic, no pattern and a non-default material give
            // 249 + 0 + 349 + 449 = 1047.
            int graphicCost = cartEntry.isUsingGraphic ? 249 : 0;
            int patternCost = cartEntry.isUsingPattern ? 249 : 0;

            // The material costs nothing only when it equals the cloth's default material.
            int materialCost = MaterialUtility.GetDefaultMaterial(cartEntry.clothId) == cartEntry.material ? 0 : 349;
            int cost = graphicCost + patternCost + materialCost + 449;
            
            text.text = new StringBuilder()
                .Append("Cloth: " + 449)
                .Append(Environment.NewLine)
                .Append("Graphic: " + graphicCost)
                .Append(Environment.NewLine)
                .Append("Pattern: " + patternCost)
                .Append(Environment.NewLine)
                .Append("Material: " + materialCost)
                .Append(Environment.NewLine)
                .Append("Purchase this for " + cost + "?")
                .ToString();
        }

        public void OpenPanel(CartEntry entry, Action<bool> callback)
        {
            m_Callback = callback;
            OpenWindow();
            WriteBill(entry);
        }

        public void TryPurchaseCloth(CartEntry entry, Action<bool> callback)
        {
            CurrencyAPI.BuyCloth(entry, (success, amount) =>
            {
                if (success == true)
                {
                    AlertBox.Instance.Show("Purchased!", () => { });
                    AudioManager.Instance.PlaySfx(SfxType.PurchaseComplete);
                    Closet.MoveFromCartToWardrobe(entry);
                }
                else
                {
                    AlertBox.Instance.Show("Could not purchase!", () => { });
                }

                // Runs on both success and failure, after the alert has been shown.
                callback.Invoke(success);
            });
        }
    }
}
