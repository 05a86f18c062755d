/*
 * Builds the capture service URLs by joining a server base with fixed API paths or with an
 * endpoint supplied by the caller.
 */
namespace Welridor.UserCapture
{
    class UserCaptureGlossary
    {
        #region General

        /// <summary>
        /// Read on every access, so changing Config.isLocal redirects later URLs at once; otherwise
        /// the fixed remote host is used.
        /// </summary>
        static string Server
        {
            get
            {
                if (Config.isLocal)
                {
                    return Config.LocalServer;
                }
                else
                {
                    return "https://capture-api.example";
                }
            }
        }

        public static string SelfieUpload
        {
            get
            {
                return Server + "/api/selfie/upload";
            }
        }

        public static string DownloadHead(string endpoint)
        {
            return Server + "/api/user-info/download/" + endpoint;
        }

        public static string SkinColor
        {
            get
            {
                return Server + "/api/user-info/get-skin-color";
            }
        }

        public static string NeckOverlay
        {
            get
            {
                return Server + "/api/user-info/download/neck-skintone";
            }
        }

        public static string DownloadHeadTexture
        {
            get
            {
                return Server + "/api/selfie/download/texture";
            }
        }

        public static string BodySkinTone
        {
            get
            {
                return Server + "/api/user-info/download/body-skintone";
            }
        }

        #endregion

        #region Upload
        /// <summary>
        /// The endpoint is used verbatim after /api/, which is why UserCaptureUtility passes
        /// "body-measurement/front" or "selfie/upload" with their own prefixes.
        /// </summary>
        public static string UploadBody(string endpoint)
        {
            return Server + "/api/" + endpoint;
        }
        #endregion

        #region Download

        /// <summary>
        /// Unlike UploadBody, this adds the body-measurement prefix itself, so callers pass only
        /// the last segment, such as "get-side".
        /// </summary>
        public static string DownloadBody(string endpoint)
        {
            return Server + "/api/body-measurement/" + endpoint;
        }

        #endregion
    }
}
