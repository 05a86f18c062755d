/*
 * Puts a handbag on the avatar when a handbag tile is clicked, through the static HandbagPopulator
 * event attached in Init and detached in Deinit. FetchAndApplyHandbag loads the bundle and the
 * prefab of the same id and wears an instance. It reports the result through an optional callback,
 * and any exception inside is logged and reported as false. Unlike the shoe and hair handlers,
 * this one opens no loading screen and writes nothing as last worn.
 */
using Welridor.Avatar;
using UnityEngine;

namespace Welridor.Items
{
    public class HandbagManager
    {
        #region Subscription

        public void Init()
        {
            HandbagPopulator.OnTileClick += HandbagPopulator_OnTileClick;
        }

        public void Deinit()
        {
            HandbagPopulator.OnTileClick -= HandbagPopulator_OnTileClick;
        }
        #endregion

        private void HandbagPopulator_OnTileClick(GameObject gameObject, string id,bool isOwned)
        {
            AudioManager.Instance.PlaySfx(SfxType.ClickButton);
            var oldId = AvatarManager.Dresser.Worn.ContainsKey(AvatarClothType.Handbag) ? AvatarManager.Dresser.Worn[AvatarClothType.Handbag].id : "default";
            // A false result shows an alert; success needs no further step here.
            FetchAndApplyHandbag(id, (applied) =>
            {
                if (!applied)
                {
                    AlertBox.Instance.Show("Cannot load Handbags");
                    return;
                }
            });


        }

        #region FetchAndApply


        void FetchAndApplyHandbag(string handbagId, System.Action<bool> applied = null)
        {
            AssetFetcher.FetchHandbagBundle(handbagId, (bundle) =>
            {
                // A missing bundle or prefab is thrown so that one catch logs it and reports
                // false.
                try
                {
                    if (bundle == null)
                    {
                        throw new System.Exception("bundle not found");
                    }

                    var asset = bundle.LoadObject(handbagId);
                    Debug.Log(asset.name);
                    if (asset == null)
                    {
                        throw new System.Exception("Prefab not found in the AssetBundle");
                    }

                    GameObject prefabGO = (GameObject)asset;
                    var instance = Object.Instantiate(prefabGO);
                    AvatarManager.Dresser.WearHandbag(handbagId, instance);
                    // Success is reported before the equip sound; if the callback itself throws,
                    // the catch logs that and reports false as well.
                    applied?.Invoke(true);
                    AudioManager.Instance.PlaySfx(SfxType.ItemEquipped);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    applied?.Invoke(false);
                }
            });
        }

        #endregion
    }
}
