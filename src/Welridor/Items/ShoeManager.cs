/*
 * Changes the avatar's shoes when a shoe tile is clicked, through the static ShoePopulator event
 * attached in Init and detached in Deinit. A click first raises the static HeelShoes event with
 * the tile's heel flag. It then fetches a bundle holding a left and a right prefab named after the
 * shoe id and wears both through the Dresser. For unowned shoes, a successful load also records
 * the id and heel flag as last worn and sets the animator's heel state.
 */
using Welridor.Avatar;
using UnityEngine;

namespace Welridor.Items
{
    public class ShoeManager
    {
        /// <summary>
        /// Raised on each tile click before the fetch, carrying true for heeled shoes.
        /// </summary>
        public static event System.Action<bool> HeelShoes;

        #region Subscription

        public void Init()
        {
            ShoePopulator.OnTileClick += ShoePopulator_OnTileClick;
        }

        public void Deinit()
        {
            ShoePopulator.OnTileClick -= ShoePopulator_OnTileClick;
        }
        #endregion



        #region Setters

        private void ShoePopulator_OnTileClick(GameObject gameObject, string id, bool isOwned, bool isHeeled)
        {
            ItemLoadingScreen.Instance.Open();
            AudioManager.Instance.PlaySfx(SfxType.ClickButton);
            // The avatar's AvatarAnimator subscribes while it is enabled.
            HeelShoes(isHeeled);
            var oldId = AvatarManager.Dresser.Worn[AvatarClothType.Shoes].id;
            Debug.Log(id);
            FetchAndApplyShoe(id, (applied) =>
            {
                if (!applied)
                {
                    AlertBox.Instance.Show("Cannot load Shoes", () => { });
                    return;
                }
                // Owned shoes are worn but not recorded as last worn; HeelShoes has already set
                // the heel for every click.
                if (isOwned) return;
                // Recorded as id, "+", then the flag, so an id "s1" with heels gives "s1+true".
                LastWorn.Instance.WriteToItemJson(AvatarClothType.Shoes, id + "+" + (isHeeled ? "true" : "false"));
                
                SetIsHeeled(isHeeled);

            });
            
        }

        public void SetIsHeeled(bool isHeeled)
        {
            if (isHeeled)
            {
                AvatarManager.Animator.SetisHeeled(true);
            }
            else
            {
                AvatarManager.Animator.SetisHeeled(false);
            }
        }

        #endregion
        /// <summary>
        /// Loads both prefabs in one call under id + "_left" and id + "_right", so "s1" asks for
        /// "s1_left" and "s1_right". Any result other than exactly two objects counts as failure,
        /// and objects[0] is taken as the left shoe.
        /// </summary>
        public void FetchAndApplyShoe(string shoeId, System.Action<bool> applied = null)
        {
            Debug.Log(shoeId);
            AssetFetcher.FetchShoeBundle(shoeId, (bundle) =>
            {
                GameObject leftShoe = null;
                GameObject rightShoe = null;
                bool worn = false;
                try
                {
                    if (bundle == null)
                    {
                        throw new System.Exception("Bundle not found");
                    }

                    var objects = bundle.LoadObjects(shoeId + "_left", shoeId + "_right");
                    if (objects == null || objects.Length != 2)
                    {
                        throw new System.Exception("Left or/and right shoe prefabs not found");
                    }

                    GameObject leftPrefab = (GameObject)objects[0];
                    GameObject rightPrefab = (GameObject)objects[1];
                    leftShoe = Object.Instantiate(leftPrefab);
                    rightShoe = Object.Instantiate(rightPrefab);
                    AvatarManager.Dresser.WearShoes(shoeId, leftShoe, rightShoe);
                    // Set right after WearShoes, so the catch can tell a failure before wearing
                    // from one after it.
                    worn = true;
                    applied?.Invoke(true);
                    AudioManager.Instance.PlaySfx(SfxType.ShoesEquipped);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    // A half-loaded pair is destroyed so no single shoe stays in the scene; a worn
                    // pair stays, and its success is not reported again as a failure.
                    if (leftShoe != null && !worn)
                    {
                        Object.Destroy(leftShoe);
                    }
                    if (rightShoe != null && !worn)
                    {
                        Object.Destroy(rightShoe);
                    }
                    if (!worn) applied?.Invoke(false);
                }
                // Reached after both the success and the caught-failure paths, closing the screen
                // the tile click handler opened.
                ItemLoadingScreen.Instance.Close();
            });

        }

        #region FetchAndApply


        #endregion
    }

}
