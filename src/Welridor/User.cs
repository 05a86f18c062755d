using System;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// The signed-in user. Current is never null: before anyone signs in it is a fresh User.
    /// </summary>
    [Serializable]
    public class User
    {
        private static User m_Current;

        public static User Current
        {
            get
            {
                if (m_Current == null) m_Current = new User();
                return m_Current;
            }
            set
            {
                m_Current = value;
            }
        }

        public static bool isNew;

        public string email;
        public string username;
        public string password;
        public bool isFemale;
        public int height;
        public Color hairColor;
        public string hairId = "default";
        public bool isFemaleMascot;
        public LoginType loginType;
    }
}
