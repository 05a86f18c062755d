using UnityEngine;
using Welridor.Avatar;

namespace Welridor
{
    /// <summary>
    /// Holds the male and female avatars. The statics give the parts of the avatar that matches
    /// User.Current.isFemale, whether or not it has been activated yet.
    /// </summary>
    public class AvatarManager : MonoBehaviour
    {
        public static AvatarManager Instance { get; private set; }

        [SerializeField] private GameObject maleAvatar;
        [SerializeField] private GameObject femaleAvatar;

        private static GameObject Current
        {
            get { return User.Current.isFemale ? Instance.femaleAvatar : Instance.maleAvatar; }
        }

        public static AvatarDresser Dresser
        {
            get { return Current.GetComponent<AvatarDresser>(); }
        }

        public static AvatarPhysique Physique
        {
            get { return Current.GetComponent<AvatarPhysique>(); }
        }

        public static AvatarAnimator Animator
        {
            get { return Current.GetComponent<AvatarAnimator>(); }
        }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Shows the avatar of the user's gender and hides the other one.
        /// </summary>
        public void Activate()
        {
            maleAvatar.SetActive(!User.Current.isFemale);
            femaleAvatar.SetActive(User.Current.isFemale);
        }
    }
}
