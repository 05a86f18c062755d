/*
 * Holds static settings shared across the app; Token falls back to a text resource bundled with
 * the build while no token has been set.
 */
using UnityEngine;

public class Config
{
    public static string Token
    {
        get
        {
            // The resource is loaded again on each get until a non-empty token is set; setting
            // string.Empty brings the fallback back.
            if (m_Token.Equals(string.Empty))
            {
                return Resources.Load<TextAsset>("access-token").text;
            }

            return m_Token;
        }
        set
        {
            m_Token = value;
        }
    }
    public static bool isLocal = false;
    public static string LocalServer = "http://10.0.0.14:8081";
    private static string m_Token = string.Empty;
}
