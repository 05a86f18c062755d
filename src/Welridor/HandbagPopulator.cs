/*
 * Shows handbags for the user's gender. On open, if the object is active, it looks up all handbag
 * entries and keeps ids starting with "female" or "male". It splits them by ownership and passes
 * both arrays to the PopulatorBase that RequireComponent puts on the object, and that base builds
 * the tiles. Tile clicks reach the static OnTileClick with this GameObject, the id and the owned
 * flag. Closing the window has the base destroy its tiles.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Welridor
{
    [RequireComponent(typeof(PopulatorBase))]
    public class HandbagPopulator : Window
    {

        PopulatorBase m_Base;
        PopulatorBase Base
        {
            get
            {
                if (m_Base == null)
                    m_Base = GetComponent<PopulatorBase>();
                return m_Base;
            }
        }

        public UnityEvent onAddButtonClick;
        public static event Action<GameObject,string, bool> OnTileClick;

        void Start()
        {
            Base.onTileClicked.AddListener((id, owned) =>
            {
                Debug.Log(this.gameObject.name + "---" + id+ "---" +owned);
                OnTileClick(this.gameObject,id,owned);
            });
        }

        public override void OnWindowClose()
        {
            Base.Deinit();
        }

        public override void OnWindowOpen()
        {


            if (!this.gameObject.activeInHierarchy)
                return;

            AssetLookup.GetAllHandbagsIds((list) =>
            {
                if (list == null || list.Count == 0)
                {
                    AlertBox.Instance.Show("There are no Hangbags", () => { });
                    return;
                }

                string filter = User.Current.isFemale ? "female" : "male";

                // Both queries use the same prefix filter. Owned ids become the first tiles: two
                // owned and three unowned ids give five tiles, with the owned two first.
                var owned = list.Where(x => x.id.StartsWith(filter)).Where(x => x.isOwned == true).Select(x => x.id).ToArray();
                var notOwned = list.Where(x => x.id.StartsWith(filter)).Where(x => x.isOwned == false).Select(x => x.id).ToArray();

                Base.CreateTiles(owned, notOwned);
            });
        }
    }
}
