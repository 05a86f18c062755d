using System.IO;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Saves the user as JSON: the current one in its profile.json, the remembered one in
    /// remember.json. The user's folder must exist (PersistenceManager.Init makes it).
    /// </summary>
    public class UserUtility
    {
        public static void WriteCurrentUser()
        {
            File.WriteAllText(PathUtility.ToProfileJson(User.Current.email), JsonUtility.ToJson(User.Current));
        }

        public static void RememberUser(User user)
        {
            File.WriteAllText(LocalPaths.RememberJson, JsonUtility.ToJson(user));
        }

        /// <summary>
        /// Deletes remember.json and drops the current user, so the next sign-in starts fresh.
        /// </summary>
        public static void ForgetUser()
        {
            if (File.Exists(LocalPaths.RememberJson)) File.Delete(LocalPaths.RememberJson);
            User.Current = null;
        }
    }
}
