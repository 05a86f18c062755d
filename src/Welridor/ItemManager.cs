/*
 * Coordinates four item managers. InitItems and DeinitItems forward to each of them in the same
 * fixed order. HandleLastUsedItems reads the current user's saved JSON and re-applies the hair,
 * shoes and backdrop through those managers. Other categories in the saved data are skipped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Welridor.Avatar;
using Welridor.Items;

namespace Welridor
{
    /// <summary>
    /// Owns the hair, shoe, handbag and backdrop managers, subscribes and unsubscribes them, and
    /// puts back the items recorded in lastWornItem.json.
    /// </summary>
    public class ItemManager : MonoBehaviour
    {
        public static ItemManager Instance { get; private set; }

        [SerializeField] private HairManager hairManager = new HairManager();
        [SerializeField] private ShoeManager shoeManager = new ShoeManager();
        [SerializeField] private HandbagManager handbagManager = new HandbagManager();
        [SerializeField] private EnvironmentManager environmentManager = new EnvironmentManager();

        private void Awake()
        {
            Instance = this;
        }

        public void InitItems()
        {
            hairManager.Init();
            shoeManager.Init();
            handbagManager.Init();
            environmentManager.Init();
        }

        public void DeinitItems()
        {
            hairManager.Deinit();
            shoeManager.Deinit();
            handbagManager.Deinit();
            environmentManager.Deinit();
        }

        /// <summary>
        /// Entries are as LastWorn.WriteToItemJson got them: hair "id+RRGGBB", shoes "id+true" or
        /// "id+false" (heeled), the backdrop (UNKNOWN) its id.
        /// </summary>
        public void HandleLastUsedItems()
        {
            // Requires User.Current to be set, since the saved data is looked up by its e-mail.
            var items = JsonConvert.DeserializeObject<Dictionary<AvatarClothType, string>>(AssetReader.ReadLastUsedItems(User.Current.email));

            foreach (var item in items)
            {
                // Hair and shoe entries must contain '+', or parts[1] is out of range; for
                // example, "h12+FF8800" splits into "h12" and "FF8800".
                var parts = item.Value.Split('+');

                if (item.Key == AvatarClothType.Hair)
                {
                    hairManager.FetchAndApplyHair(parts[0], parts[1].ToColor());
                }
                else if (item.Key == AvatarClothType.Shoes)
                {
                    // The comparison is case-sensitive: only "true" means heeled, so "True" counts
                    // as flat.
                    var isHeeled = parts[1] == "true";
                    shoeManager.FetchAndApplyShoe(parts[0], applied =>
                    {
                        // The heel state is set only after the shoe reports it was applied; a
                        // failed fetch leaves the heel state as it was.
                        if (applied) shoeManager.SetIsHeeled(isHeeled);
                    });
                }
                else if (item.Key == AvatarClothType.UNKNOWN)
                {
                    // The backdrop uses the whole value, without splitting it.
                    environmentManager.FetchAndApplyEnvironment(item.Value);
                }
            }
        }
    }
}
