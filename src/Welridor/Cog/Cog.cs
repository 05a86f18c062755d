/*
 * Sends a texture through CogApi and reduces the reply to image URLs. It walks each response's
 * visually similar images and keeps those whose URL ends in one of the listed extensions, up to
 * ten. The caller gets the result through urlsCallback, which may receive null or an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor.Cog
{
    public class Cog
    {
        /// <summary>
        /// EndsWith here is case-sensitive, so ".JPG" is skipped; a URL is added at most once
        /// because no URL can end in two of these.
        /// </summary>
        static string[] formats = { ".jpg", ".png", ".jpeg" };
        public static void CogRequest(Texture2D tex, Action<List<string>> urlsCallback)
        {
            CogApi.SendImage(tex, (result) =>
            {
                // A failed request or an empty response list yields null, not an empty list.
                if (result == null || result.responses.Count == 0)
                {
                    urlsCallback.Invoke(null);
                    return;
                }

                var urls = new List<string>();
                foreach (var response in result.responses)
                {
                    foreach (var image in response.webDetection.visuallySimilarImages)
                    {
                        foreach (var format in formats)
                        {
                            if (image.url.EndsWith(format))
                            {
                                urls.Add(image.url);

                                // The callback fires once, with every match; the tenth match ends
                                // the search.
                                if (urls.Count == 10)
                                {
                                    urlsCallback.Invoke(urls);
                                    return;
                                }
                            }
                        }
                    }
                }
                urlsCallback.Invoke(urls);
            });
        }
    }
}
