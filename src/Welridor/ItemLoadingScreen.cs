/*
 * A full-screen cover, toggled by Open and Close on the instance that awoke last; calls don't
 * nest, so one Close hides it however many Opens came before.
 */
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Covers the screen while an item loads.
    /// </summary>
    public class ItemLoadingScreen : MonoBehaviour
    {
        public static ItemLoadingScreen Instance { get; private set; }

        [SerializeField] private GameObject panel;

        private void Awake()
        {
            Instance = this;
        }

        public void Open()
        {
            panel.SetActive(true);
        }

        public void Close()
        {
            panel.SetActive(false);
        }
    }
}
