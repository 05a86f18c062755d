using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor.Cog
{
    /// <summary>
    /// Sends an image to CogApi and returns up to ten visually similar image URLs that end in an
    /// image extension.
    /// </summary>
    public class Cog
    {
        /// <summary>
        /// Matching is a case-sensitive suffix check, so an uppercase extension or a URL with a
        /// query string is skipped.
        /// </summary>
        static string[] formats = { ".jpg", ".png", ".jpeg" };
        public static void CogRequest(Texture2D tex, Action<List<string>> urlsCallback)
        {
            CogApi.SendImage(tex, (result) =>
            {
                // An empty response list yields null, not an empty list.
                if (result.responses.Count == 0)
                {
                    urlsCallback.Invoke(null);
                    return;
                }

                foreach (var reponses in result.responses)
                {
                    var urls = new List<string>();
                    foreach (var image in reponses.webDetection.visuallySimilarImages)
                    {
                        foreach (var format in formats)
                        {
                            if (image.url.EndsWith(format))
                            {
                                urls.Add(image.url);

                                // The callback fires after each new match while the list holds ten
                                // or fewer, so a caller may get several growing lists; the
                                // eleventh match ends the search.
                                if (urls.Count <= 10)
                                {
                                    urlsCallback.Invoke(urls);
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            });
        }
    }
}
