/*
 * A component that, once started, fills the local icon cache for every asset category. Each
 * Download method asks AssetLookup for one category's ids and drops ids whose icon file already
 * exists. It then requests each remaining icon from AssetDownloader and saves the returned bytes
 * through AssetWriter. Editable cloth icons use their own path; all other categories share the
 * standard-image path. Every method is also on the component's context menu, so it can be run
 * alone. Several methods read User.Current.isFemale, so a current user must be set before they
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welridor.Clothes;
using UnityEngine;

namespace Welridor {
    /// <summary>
    /// Helper to download my grocery list of icons :)
    /// </summary>
    public class BulkIconDownloader : MonoBehaviour {

        private void Start() {
            StartCoroutine(InitCo());
        }

        /// <summary>
        /// The five-second waits only space out when each batch starts. Every batch sends all its
        /// requests at once and does not wait for replies, so callbacks from earlier batches can
        /// still arrive during later ones.
        /// </summary>
        private IEnumerator InitCo() {
            DownloadAllClothIcons();
            yield return new WaitForSeconds(5f);

            DownloadAddEditableClothIcons();
            yield return new WaitForSeconds(5f);

            DownloadAllGraphics();
            yield return new WaitForSeconds(5f);

            DownloadAllPatterns();
            yield return new WaitForSeconds(5f);

            DownloadAllHairIcons();
            yield return new WaitForSeconds(5f);

            DownloadAllEnvironmentIcons();
            yield return new WaitForSeconds(5f);

            DownloadAllShoesIcons();
            yield return new WaitForSeconds(5f);

            DownloadAllHandbagIcons();
        }

        [ContextMenu("clothicons")]
        public void DownloadAllClothIcons() {
            // Cloth ids are filtered by gender in the lookup itself, while hair and shoes are
            // filtered below by id prefix.
            AssetLookup.GetAllClothIds(User.Current.isFemale, clothIds => {
                if (clothIds == null)
                    return;

                // The file check comes before the request, so icons cached by an earlier run are
                // skipped. ToList fixes the id set before any request is made.
                clothIds
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        // A null result means the download failed. Nothing is written, so the file
                        // is still missing and the next run requests that id again.
                        AssetDownloader.DownloadClothIcon(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("hairtest")]
        public void DownloadAllHairIcons() {
            AssetLookup.GetAllHairIds(hairIds => {
                if (hairIds == null)
                    return;

                // StartsWith compares from the first character, so "male_hair" does not match
                // "female_hair_x". With isFemale true, only ids like "female_hair_x" are kept.
                string PREFIX = User.Current.isFemale ? "female_hair" : "male_hair";

                // The hair lookup returns objects, so they are reduced to their id before
                // filtering.
                hairIds
                    .Select(x => x.id)
                    .Where(x => x.StartsWith(PREFIX))
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadHairIcon(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("shoestest")]
        public void DownloadAllShoesIcons() {
            AssetLookup.GetAllShoeIds(shoesIds => {
                if (shoesIds == null)
                    return;

                // Shoes use the same gender-prefix filter as hair.
                string PREFIX = User.Current.isFemale ? "female_shoes" : "male_shoes";

                shoesIds
                    .Select(x => x.id)
                    .Where(x => x.StartsWith(PREFIX))
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadShoesIcon(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("environmenttest")]
        public void DownloadAllEnvironmentIcons() {
            // Environment ids are not filtered by gender.
            AssetLookup.GetAllEnvironmentIds(environmentIds => {
                if (environmentIds == null)
                    return;

                environmentIds
                    .Select(x => x.id)
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadEnvironmentIcon(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("handbagstest")]
        public void DownloadAllHandbagIcons() {
            // Handbag ids are not filtered by gender either.
            AssetLookup.GetAllHandbagsIds(handbagIds => {
                if (handbagIds == null)
                    return;

                handbagIds
                    .Select(x => x.id)
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadHandbagIcon(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("download patter")]
        public void DownloadAllPatterns() {
            // Pattern ids arrive as plain strings and are used directly, with no gender filter.
            AssetLookup.GetAllPatternIds(patterns => {
                if (patterns == null)
                    return;

                patterns
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadPattern(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("graphic")]
        public void DownloadAllGraphics() {
            // Graphic ids are plain strings, handled the same way as patterns.
            AssetLookup.GetAllGraphicIds(graphics => {
                if (graphics == null)
                    return;

                graphics
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardImage(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadGraphic(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteStandardImage(x, bytes);
                            }
                        });
                    });
            });
        }

        [ContextMenu("editable")]
        public void DownloadAddEditableClothIcons() {
            // Uses the same cloth id list as DownloadAllClothIcons, but checks and writes the
            // editable-icon path. The two icon sets are cached separately.
            AssetLookup.GetAllClothIds(User.Current.isFemale, clothIds => {
                if (clothIds == null)
                    return;

                clothIds
                    .Where(x => !System.IO.File.Exists(PathUtility.ToStandardEditableIcon(x)))
                    .ToList()
                    .ForEach(x => {
                        AssetDownloader.DownloadEditableIcon(x, bytes => {
                            if (bytes == null) {
                                Debug.Log("Failed in bulk download : " + x);
                            } else {
                                AssetWriter.WriteEditableIcon(x, bytes);
                            }
                        });
                    });
            });
        }
    }
}
