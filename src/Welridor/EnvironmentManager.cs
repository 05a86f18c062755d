/*
 * Swaps the scene's backdrop when an environment tile is clicked. The click opens the loading
 * screen, records the id as last worn under the UNKNOWN cloth type, and fetches the environment
 * bundle. FetchAndApplyEnvironment replaces the object carrying the "ENV" tag with a new instance
 * of the bundle's prefab, sets it up for the 360 shader and places it according to its mesh. Init
 * and Deinit attach and detach the static tile event, so they are meant to be called as a pair.
 */
using Welridor.Avatar;
using UnityEngine;

namespace Welridor
{
    public class EnvironmentManager
    {

        public void Init()
        {
            EnvironmentPopulator.OnTileClick += EnvironmentPopulator_OnTileClick;
        }

        public void Deinit()
        {
            EnvironmentPopulator.OnTileClick -= EnvironmentPopulator_OnTileClick;
        }

        void EnvironmentPopulator_OnTileClick(string id, bool isOwned)
        {
            ItemLoadingScreen.Instance.Open();
            AudioManager.Instance.PlaySfx(SfxType.ClickButton);
            // The id is written before the fetch, so it stays recorded even when loading then
            // fails.
            LastWorn.Instance.WriteToItemJson(AvatarClothType.UNKNOWN, id);
            FetchAndApplyEnvironment(id);
        }

        public void FetchAndApplyEnvironment(string eid)
        {
            AssetFetcher.FetchEnvironmentBundle(eid, (bundle) =>
            {
                // A missing bundle or backdrop closes the item loading screen and says so.
                if (bundle == null) { ItemLoadingScreen.Instance.Close(); AlertBox.Instance.Show("Cannot load environment", () => { }); return; }
                var prefab = bundle.LoadObject(eid);
                if (prefab == null) { ItemLoadingScreen.Instance.Close(); AlertBox.Instance.Show("Cannot load environment", () => { }); return; }
                GameObject prefabGO = (GameObject)prefab;
                // Only one tagged object is found and destroyed; Destroy takes effect at the end
                // of the frame.
                GameObject oldEnv = GameObject.FindWithTag("ENV");
                
                if (oldEnv != null)
                {
                    Object.Destroy(oldEnv);
                }

                GameObject newEnv = Object.Instantiate(prefabGO);
                newEnv.tag = "ENV";
                newEnv.layer = 8;
                // The new instance needs a Renderer and a MeshFilter, since these lines and the
                // next read them directly.
                newEnv.GetComponent<Renderer>().material.shader = Shader.Find("Custom/360Cube");

                var meshFilter = newEnv.GetComponent<MeshFilter>();
    
                // Sphere meshes are placed at height 3.3 and meshes whose name contains "Cube " at
                // 1.3; any other mesh keeps the prefab's position.
                if (meshFilter.mesh.name.Contains("Sphere"))
                {
                    newEnv.transform.position = new Vector3(0f, 3.3f, 0f);
                }
                else if (meshFilter.mesh.name.Contains("Cube "))
                {
                    newEnv.transform.position = new Vector3(0f, 1.3f, 0f);
                }
                AudioManager.Instance.PlaySfx(SfxType.ItemEquipped);
                ItemLoadingScreen.Instance.Close();
            });
        }
    }
}
