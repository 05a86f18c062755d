using System;

namespace Welridor
{
    /// <summary>
    /// The reply of API.GetUserInfo; genderByte 0 means female.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public bool isNew;
        public string avatarName;
        public float height;
        public byte genderByte;
    }
}
