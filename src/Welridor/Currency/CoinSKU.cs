/*
 * Serializable pairing of a coin product identifier with the number of coins it grants.
 */
using UnityEngine;

namespace Welridor.Currency
{
    [System.Serializable]
    public class CoinSKU
    {
        public string id;
        public int amount;

        public CoinSKU(string sku, int amount)
        {
            this.id = sku;
            this.amount = amount;
        }
    }
}
