/*
 * Plain classes that mirror the web-detection JSON response. Json.NET fills them by matching
 * public field names to JSON keys. Any key missing from the reply leaves its field null, lists
 * included, so readers should check before iterating.
 */
using System.Collections.Generic;
using Welridor.Cog;
using UnityEngine;
using Newtonsoft.Json;

namespace Welridor.Cog
{
    public class WebEntity
    {
        public string entityId;

        /// <summary>
        /// The relevance value is copied as-is from the JSON.
        /// </summary>
        public double score;

        public string description;
    }

    public class PartialMatchingImage
    {
        public string url;
    }

    public class PagesWithMatchingImage
    {
        public string url;

        public string pageTitle;

        public List<PartialMatchingImage> partialMatchingImages;
    }

    public class VisuallySimilarImage
    {
        public string url;
    }

    public class BestGuessLabel
    {
        public string label;

        public string languageCode;
    }

    public class WebDetection
    {
        public List<WebEntity> webEntities;

        public List<PartialMatchingImage> partialMatchingImages;

        public List<PagesWithMatchingImage> pagesWithMatchingImages;

        public List<VisuallySimilarImage> visuallySimilarImages;

        public List<BestGuessLabel> bestGuessLabels;
    }

    public class Response
    {
        public WebDetection webDetection;
    }

    /// <summary>
    /// The responses list holds one entry per item in the request's requests array. CogApi sends
    /// one, so normally responses[0] is the one to read.
    /// </summary>
    public class WebDetectionResult
    {
        public List<Response> responses;
    }
}
