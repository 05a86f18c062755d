using System;
using UnityEngine;

namespace Welridor.Currency
{
    /// <summary>
    /// Spends the user's coins through the server.
    /// </summary>
    public class CurrencyManager : MonoBehaviour
    {
        public static CurrencyManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void BuyGif(Action<bool> callback)
        {
            CurrencyAPI.BuyGif(callback);
        }
    }
}
