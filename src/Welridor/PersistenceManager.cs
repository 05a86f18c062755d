using System.IO;

namespace Welridor
{
    /// <summary>
    /// Makes the folders the writers use (they create none): the shared asset folders and the
    /// signed-in user's folders. CreateDirectory also makes the parents.
    /// </summary>
    public class PersistenceManager
    {
        private static PersistenceManager m_Instance;

        public static PersistenceManager Instance
        {
            get
            {
                if (m_Instance == null) m_Instance = new PersistenceManager();
                return m_Instance;
            }
        }

        public void Init(string email)
        {
            Directory.CreateDirectory(LocalPaths.StandardIconDir);
            Directory.CreateDirectory(LocalPaths.StandardAssetBundles);
            Directory.CreateDirectory(LocalPaths.StandardEditableIconDir);
            Directory.CreateDirectory(LocalPaths.CustomClothIconDir(email));
            Directory.CreateDirectory(LocalPaths.CustomClothTextureDir(email));
            Directory.CreateDirectory(LocalPaths.HeadDir(email));
            Directory.CreateDirectory(LocalPaths.CogResults(email));
            Directory.CreateDirectory(LocalPaths.GifFolderpath(email));
        }
    }
}
