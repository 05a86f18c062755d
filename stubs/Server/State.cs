// Stand-in for the app's servers: what they keep per user, saved in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class UserRecord
    {
        public string email;
        public string password;
        public string sub;
        public string resetCode;
        public string gender;
        public string avatarName;
        public int height;
        public byte[] headTexture;
        public string headObj;
        public string skinColor;
        public string front;
        public string side;
        public int coins;
        public List<WardrobeRecord> closet = new List<WardrobeRecord>();
        // "<hairId>_<RRGGBB>", as the app splits them.
        public List<string> ownedHair = new List<string>();
        public List<string> owned = new List<string>();
        public List<string> gifs = new List<string>();

        /// <summary>
        /// New until onboarding has set gender, name and height.
        /// </summary>
        [JsonIgnore]
        public bool IsNew => gender == null || string.IsNullOrEmpty(avatarName) || height == 0;
    }

    /// <summary>
    /// A closet entry, in the field names of the app's WardrobeEntry.
    /// </summary>
    public class WardrobeRecord
    {
        public string defaultClothId;
        public string genClothId;
        public float contrastValue;
        public string materialName;
    }

    /// <summary>
    /// A created cloth: whose it is, the catalogue cloth it is made on, the request, its pictures
    /// and the image-search links the app stored for it.
    /// </summary>
    public class GenCloth
    {
        public string owner;
        public string clothId;
        public JObject request;
        public byte[] texture;
        public byte[] icon;
        public List<string> links = new List<string>();
    }

    public class ServerState
    {
        /// <summary>
        /// The state of the server built last (the one a test hosts).
        /// </summary>
        public static ServerState Current { get; private set; }

        public Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
        public Dictionary<string, string> tokens = new Dictionary<string, string>();
        public Dictionary<string, GenCloth> cloths = new Dictionary<string, GenCloth>();

        [JsonIgnore]
        public string DataFolder;

        string StateFile => Path.Combine(DataFolder, "state.json");

        public static ServerState Open(string folder)
        {
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "state.json");
            var state = File.Exists(file) ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(file)) : new ServerState();
            state.DataFolder = folder;
            Current = state;
            return state;
        }

        public void Save()
        {
            File.WriteAllText(StateFile, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Credits coins to an account. Only tests call this; no route adds coins.
        /// </summary>
        public static void Credit(string email, int amount)
        {
            lock (Current)
            {
                Current.users[email].coins += amount;
                Current.Save();
            }
        }

        public static string NewId(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        /// <summary>
        /// A token for the user; the app sends it back as "COGNIT " + token.
        /// </summary>
        public string Issue(UserRecord user)
        {
            var token = NewId(24);
            tokens[token] = user.email;
            return token;
        }

        public UserRecord UserOf(string authorization)
        {
            if (string.IsNullOrEmpty(authorization)) return null;
            var token = authorization.StartsWith("COGNIT ") ? authorization.Substring(7) : authorization;
            return tokens.TryGetValue(token, out var email) && users.TryGetValue(email, out var user) ? user : null;
        }

        /// <summary>
        /// "Sends" a mail: appends it to outbox/&lt;email&gt;.txt and prints it.
        /// </summary>
        public void Mail(string email, string subject, string body)
        {
            var text = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] To: {email}\nSubject: {subject}\n{body}\n\n";
            var folder = Path.Combine(DataFolder, "outbox");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, email + ".txt"), text);
            Console.Write("MAIL " + text);
        }
    }
}
