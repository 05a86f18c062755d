/*
 * Fills a window with shoe tiles for the current user's gender, split into owned and locked, and
 * forwards tile clicks through a static event. Opening the window fetches every shoe id
 * asynchronously, optionally adds an "add" tile first, then builds the tiles. Closing it
 * deinitialises the populator. The click listener is attached in Start, so clicks are forwarded
 * only after Start has run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Welridor
{
    [RequireComponent(typeof(PopulatorBase))]
    public class ShoePopulator : Window
    {
        public static event System.Action<GameObject, string, bool, bool> OnTileClick;
        public GameObject addButton;
        public UnityEvent onAddButtonClick;

        private PopulatorBase Base
        {
            get
            {
                if (m_Base == null)
                {
                    m_Base = GetComponent<PopulatorBase>();
                }
                return m_Base;
            }
        }
        private PopulatorBase m_Base;

        private void Start()
        {
            // For female users the id keeps only its first four underscore parts, so it needs at
            // least four. A fifth part of "high" marks the heeled variant; for example,
            // "female_a_b_c_high" becomes "female_a_b_c" with isHeeled true.
            Base.onTileClicked.AddListener((id, owned) =>
            {
                var splits = id.Split('_');
                var updatedId = string.Empty;
                var isHeeled = false;

                if (User.Current.isFemale)
                {
                    updatedId = $"{splits[0]}_{splits[1]}_{splits[2]}_{splits[3]}";
                    if (splits.Length > 4 && splits[4] != null)
                    {
                        isHeeled = splits[4] == "high";
                    }
                }
                else
                {
                    updatedId = id;
                }
                OnTileClick(this.gameObject, updatedId, owned, isHeeled);
            });
        }

        public override void OnWindowClose()
        {
            Base.Deinit();
        }

        public override void OnWindowOpen()
        {
            // An inactive window skips the lookup entirely, so no tiles are built while it is
            // hidden.
            if (!this.gameObject.activeInHierarchy) return;

            AssetLookup.GetAllShoeIds(list =>
            {
                if (list == null || list.Count == 0) {

                    AlertBox.Instance.Show("There are no Shoes styles", () => { });

                    return;
                }

                if (addButton != null)
                {
                    // The add button is created before CreateTiles runs.
                    var addButtonObject = Instantiate(addButton, Base.content);
                    addButtonObject.GetComponent<GenericTile>().GetButton(0).onClick.AddListener(() => {
                        if (onAddButtonClick != null) {
                            onAddButtonClick.Invoke();
                        }
                    });
                }

                var gender = User.Current.isFemale ? "female" : "male";
                // Both lists filter on the gender prefix, and the isOwned check splits that
                // gender's shoes into two sets that don't overlap.
                var owned = list.Where(x => x.id.StartsWith(gender)).Where(x => x.isOwned).Select(x => x.id).ToArray();
                var locked = list.Where(x => x.id.StartsWith(gender)).Where(x => !x.isOwned).Select(x => x.id).ToArray();
                Base.CreateTiles(owned, locked);
            });
        }
    }
}
