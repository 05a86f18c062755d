/*
 * Shows image tiles for the web results of a generated cloth id. FetchResults asks AssetFetcher
 * for a JSON list of URLs. For each URL, Populate fetches the image and adds a tile under parent,
 * and a click on that tile raises OnTileClickEvent with the URL's scheme and host. Tiles are
 * destroyed when the window closes or the application loses focus. Init runs the fetch for one
 * given id, and OnButtonClick runs it for clothes the avatar is wearing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using Welridor.Avatar;

namespace Welridor
{
    public class GoogleVisionResultPopulator : Window
    {
        public GameObject prefabTile;
        public Transform parent;
        public static event Action<string> OnTileClickEvent;

        private string m_GenClothId;
        [SerializeField] private Sprite NullIcon;

        /// <summary>
        /// Losing focus clears the tiles, and only a new fetch brings them back.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
                Deinit();
        }

        public void Init(string genClothId)
        {
            m_GenClothId = genClothId;
            FetchResults(User.Current.email, genClothId);
        }



        public void FetchResults(string email, string genClothId)
        {
            // The callback gets the raw response text. A non-empty answer is parsed as a JSON
            // array of URL strings; for example, two entries lead to Populate calls with indexes 0
            // and 1.
            AssetFetcher.FetchGoogleVisionResults(email, genClothId, (res) =>
            {
                if (!res.IsNullOrEmpty())
                {
                    List<string> urls = JsonConvert.DeserializeObject<List<string>>(res);
                    Debug.Log(urls.Count);

                    if(urls.Count >0)
                    {
                        for (int i = 0; i < urls.Count; i++)
                        {
                            // Each URL starts its own image fetch, and its tile is added when that
                            // fetch calls back, so tile order follows the callbacks.
                            Populate(urls[i], genClothId, i);
                        }
                    }
                }
                else
                {
                    Debug.Log(res);
                }
            });
        }

        void Deinit()
        {
            // Destroy removes objects at the end of the frame, so destroying children while
            // enumerating them does not skip any.
            foreach (Transform child in parent.transform)
            {
                if (child.gameObject != null)
                    Destroy(child.gameObject);
            }
        }

        public override void OnWindowClose()
        {
            Deinit();
        }

        void Populate(string url, string genId, int index)
        {
            AssetFetcher.FetchGoogleVisionImages(index, User.Current.email, genId, url, (res) =>
            {
                // A tile is added even when no image comes back. NullIcon stands in for a null
                // result, so every URL still gets a clickable tile.
                GameObject go = Instantiate(prefabTile, parent);
                if (res == null)
                {
                    go.GetComponent<GenericTile>().GetImage(0).sprite = NullIcon;
                }
                else
                {
                    go.GetComponent<GenericTile>().GetImage(0).sprite = res.ToSprite();
                }

                go.GetComponent<GenericTile>().GetButton(0).onClick.AddListener(() =>
                {
                    string[] urlParts = url.Split('/');
                    string siteUrl = urlParts[0] + "//" + urlParts[2];
                    OnTileClickEvent(siteUrl);
                });

            });
        }

        public void saveGoogleVisionResults(string genClothId, List<string> urls)
        {
            ImageLoader.New().LoadLink(urls, genClothId);
        }

        IEnumerator LoadImages(string[] urls,string genClothId)
        {
            for (int i = 0; i < urls.Length; i++)
            {
                Debug.Log(i);
                WWW request = new WWW(urls[i]);
                yield return request;
                if (request.error == null)
                {
                    Texture2D texture = new Texture2D(1, 1);
                    request.LoadImageIntoTexture(texture);
                    yield return new WaitForSeconds(0.25f);
                    GameObject go = Instantiate(prefabTile, parent);
                    go.GetComponent<GenericTile>().GetImage(0).sprite = texture.ToSprite();
                    // Copy of the loop variable, so each click handler keeps its own URL index.
                    int index = i;
                    go.GetComponent<GenericTile>().GetButton(0).onClick.AddListener(() =>
                    {
                        string[] urlParts = urls[index].Split('/');
                        string siteUrl = urlParts[0] + "//" + urlParts[2];
                        Debug.Log(urlParts[1]);
                        OnTileClickEvent(siteUrl);
                    } );
                }
                else
                {
                    Debug.Log("ERROR WHILE LOADING IMAGE FROM WEB: " + request.error);
                }
            }
           
        }

        /// <summary>
        /// Walks the worn clothing slots and fetches results for tops, bottoms, outerwear and
        /// one-piece items. Tops and bottoms whose genId is "default" are skipped; outerwear and
        /// one-piece are fetched whatever their genId. Nothing here clears parent first, so each
        /// fetch adds its tiles next to the ones already there.
        /// </summary>
        public void OnButtonClick()
        {
            var dresser = AvatarManager.Dresser;

            foreach (var key in dresser.Worn.Keys)
            {
                if (key == AvatarClothType.Tops)
                {
                    if (!dresser.Worn[AvatarClothType.Tops].genId.Equals("default"))
                    {
                        FetchResults(User.Current.email, dresser.Worn[AvatarClothType.Tops].genId);
                    }
                    Debug.Log(dresser.Worn[AvatarClothType.Tops].id);
                    Debug.Log("tops");
                }

                if (key == AvatarClothType.Bottoms)
                {
                    if (!dresser.Worn[AvatarClothType.Bottoms].genId.Equals("default"))
                    {
                        FetchResults(User.Current.email, dresser.Worn[AvatarClothType.Bottoms].genId);
                    }
                    Debug.Log("bottoms");
                }

                if (key == AvatarClothType.Outerwear)
                {

                    FetchResults(User.Current.email, dresser.Worn[AvatarClothType.Outerwear].genId);

                }

                if (key == AvatarClothType.OnePiece)
                {
                    Debug.Log("ASD");

                    FetchResults(User.Current.email, dresser.Worn[AvatarClothType.OnePiece].genId);

                }
                else
                {
                    Debug.Log("ASd");
                }
            }

            
        }
    }
}
