/*
 * Editor context-menu hook that calls the assigned dresser's SetHead with a fixed test email.
 */
using Welridor.Clothes;
using UnityEngine;

namespace Welridor.Avatar
{
    public class AvatarDresserTest : MonoBehaviour
    {
        public Texture2D tex;
        public SkinnedMeshRenderer cloth;
        public AvatarClothType type;
        public AvatarDresser dresser;


        [ContextMenu("head Mesh")]
        void HeadMeshTest()
        {
            // dresser must be set in the Inspector, or this call throws.
            dresser.SetHead("tester@mail.example");
        }
    }
}
