/*
 * Previews a wardrobe entry in a chosen material and suggests a size before the user commits. Open
 * stores the entry and callback, highlights and dresses the entry's current material, loads its
 * icon and enables only the size button that the body measurements give. Material tiles call
 * SetMaterial, which dresses the avatar and moves the highlight. Purchase writes the selection
 * into the entry, saves the closet and reports true, while Cancel reports false and leaves the
 * entry as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welridor.Avatar;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    public class ModifyLobby : Window
    {
        [System.Serializable]
        public class ModifyScreenTileEntry
        {
            public string name;
            public GenericTile tile;
        }

        public Image display;
        public List<ModifyScreenTileEntry> tiles;

        Action<bool> m_Callback;
        string m_SelectedMaterial;
        WardrobeEntry m_Entry;
        /// <summary>
        /// Size buttons are matched to a size by their GameObject name.
        /// </summary>
        [Header("Cloth Sizes")][SerializeField]UnityEngine.UI.Button[] childrens; public GameObject Sizes;
        void Start()
        {
            tiles.ForEach(x =>
            {
                x.tile.GetButton(0).onClick.AddListener(() =>
                {
                    SetMaterial(x.name);
                });
            });
        }
        public void Open(WardrobeEntry entry, bool isTops, Action<bool> callback)
        {
            m_Entry = entry;
            m_Callback = callback;

            tiles.ForEach(x => 
            {
                x.tile.GetImage(0).enabled = false;
            });

            // The entry's saved material must match a tile name, or SetMaterial throws.
            SetMaterial(entry.materialName);

            AssetFetcher.FetchGeneratedClothIcon(User.Current.email, entry.genClothId, tex =>
            {
                display.sprite = tex.ToSprite();
                display.preserveAspect = true;
            });

            // A size is calculated only when both front and side measurement files hold text; a
            // missing file reads as null.
            if (!string.IsNullOrEmpty(AssetReader.ReadFrontPhysiqueJson(User.Current.email)) &&
            !string.IsNullOrEmpty(AssetReader.ReadSidePhysiqueJson(User.Current.email)))
            {//Checking if front and side have measurements
                // Tops and bottoms use separate calculations, both based on the user's gender.
                string size = isTops ? SizeCalculator.calculateTopSize(User.Current.isFemale) : SizeCalculator.calculateBottomSize(User.Current.isFemale);
                if (!string.IsNullOrEmpty(size))
                {
                    SetSize(size);
                }
                else
                {
                    // An empty result falls back to "L".
                    SetSize("L");
                    return;
                }
            }
            else
            {
                AlertBox.Instance.Show("Please take your body measurements to View correct size of your Created cloth");
                UnityEngine.UI.Button[] _childrens = Sizes.GetComponentsInChildren<UnityEngine.UI.Button>();
                SetSize("L");
            }
   
        }
        public void SetMaterial(string material)
        {
            m_SelectedMaterial = material;
            AvatarManager.Dresser.SetMaterial(material, m_Entry.defaultClothId);

            tiles.ForEach(x => {
                x.tile.GetImage(0).enabled = false;
            });

            // First throws InvalidOperationException when no tile has this name, after the avatar
            // has already been dressed.
            tiles.Where(x => x.name.Equals(material)).First().tile.GetImage(0).enabled = true;
        }

        public void Purchase()
        {
            // Only here does the previewed material reach the entry, and Closet.Write then saves
            // it.
            m_Entry.materialName = m_SelectedMaterial;
            Closet.Write();
            m_Callback?.Invoke(true);
            CloseWindow();
        }

        public void SetSize(string size) {
            if (null == size) { return; }
            foreach (UnityEngine.UI.Button button in childrens)
            {
                UnityEngine.Debug.Log(size);
                button.interactable = false;
                // Example: size "M" leaves only the button named "M" interactable; with no match,
                // every size button is disabled.
                if ( size == button.name)
                {
                    button.interactable = true;
                }
            }
        }

        public void Cancel()
        {
            m_Callback?.Invoke(false);
            CloseWindow();
        }
    }
}
