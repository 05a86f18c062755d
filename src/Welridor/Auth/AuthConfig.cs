using UnityEngine;
using UnityEngine.Events;
using Amazon;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Welridor.Auth
{

    /// <summary>
    /// Every setting is static, so no instance of this component is needed to read them. The string
    /// constants are compiled into each caller, so callers must be rebuilt after any change.
    /// </summary>
    public class AuthConfig : MonoBehaviour
    {
        /// <summary>
        /// App client ID.
        /// </summary>

        public const string AppClientID = "YOUR_APP_CLIENT_ID";

        /// <summary>
        /// User pool ID.
        /// </summary>

        public const string UserPoolId = "YOUR_USER_POOL_ID";
        /// <summary>
        /// User pool name.
        /// </summary>

        public const string UserPoolName = "YOUR_USER_POOL_NAME";
        /// <summary>
        /// Identity Pool ID.
        /// </summary>
        public const string IdentityPoolID = "YOUR_IDENTITY_POOL_ID";

        /// <summary>
        /// The region for Cognito Identity Service.
        /// </summary>

        public static RegionEndpoint CognitoIdentityRegion = RegionEndpoint.APSouth1;

    }


}
