/*
 * Builds full endpoint addresses: each property appends its fixed path to Server, which picks
 * Config.LocalServer while Config.isLocal is true and the production host otherwise.
 */
namespace Welridor
{
    /// <summary>
    /// Addresses of the user-info and GIF endpoints, on the same Server switch as AssetGlossary.
    /// </summary>
    public class APIGlossary
    {
        /// <summary>
        /// Read again on every access, so changing Config.isLocal at run time redirects every later
        /// request.
        /// </summary>
        private static string Server
        {
            get
            {
                return Config.isLocal ? Config.LocalServer : "https://app.outfitstudio.example";
            }
        }

        public static string setGender
        {
            get { return Server + "/api/user-info/set-gender"; }
        }

        public static string setHeightName
        {
            get { return Server + "/api/user-info/set-height-name"; }
        }

        /// <summary>
        /// Resolves to the get-user-info route.
        /// </summary>
        public static string isNewUser
        {
            get { return Server + "/api/user-info/get-user-info"; }
        }

        public static string callForWelcomeEmail
        {
            get { return Server + "/api/user-info/welcome-email"; }
        }

        public static string SaveGif
        {
            get { return Server + "/api/gif/save"; }
        }

        public static string EmailGif
        {
            get { return Server + "/api/gif/email"; }
        }
    }
}
