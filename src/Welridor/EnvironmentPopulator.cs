/*
 * Fills a window with environment tiles. On open it asks AssetLookup for every environment entry,
 * splits the ids into owned and not-owned arrays, and hands both to the PopulatorBase on the same
 * object, which builds the tiles. Closing the window has that base destroy them. Tile clicks come
 * back through the base's onTileClicked and are raised again as the static OnTileClick event, with
 * the id and the owned flag.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welridor
{
    public class EnvironmentPopulator : Window
    {
        public static event Action<string, bool> OnTileClick;


        private PopulatorBase m_Populator;
        public PopulatorBase Populator
        {
            get
            {
                if (m_Populator == null)
                    m_Populator = GetComponent<PopulatorBase>();

                return m_Populator;
            }
        }

        void Start()
        {
            Populator.onTileClicked.AddListener((id, owned) =>
            {
                OnTileClick(id, owned);
            });
        }

        public override void OnWindowOpen()
        {
            Populate();
        }

        public override void OnWindowClose()
        {
            Populator.Deinit();
        }

        public void Populate()
        {
            AssetLookup.GetAllEnvironmentIds((list) =>
            {
                if (list == null || list.Count == 0)
                {
                    AlertBox.Instance.Show("There are no environments.", () => { });
                    return;
                }



                // The two arrays keep list order. Owned ids are passed first, so they become the
                // first tiles.
                var owned = list.Where(x => x.isOwned).Select(x => x.id).ToArray();
                Debug.Log(owned.Length);
                var notOwned = list.Where(x => !x.isOwned).Select(x => x.id).ToArray();
                Debug.Log(notOwned.Length);

                Populator.CreateTiles(owned, notOwned);
            });
        }
    }
}
