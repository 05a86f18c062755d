/*
 * Keeps the current user's mascot gender. The default matches the user's own gender, and
 * ChangeMascot stores whatever value it is given.
 */
using UnityEngine;

namespace Welridor
{
    public class MascotConfig : MonoBehaviour
    {

        /// <summary>
        /// Init only applies the default, overwriting any earlier choice.
        /// </summary>
        public static void Init()
        {
            SetDefaultMascot();
        }

        public static void ChangeMascot(bool isFemale)
        {
            if (isFemale) {
                User.Current.isFemaleMascot = isFemale;
            } else {
                User.Current.isFemaleMascot = isFemale;
            }            
        }

        public static void SetDefaultMascot()
        {
            if (User.Current.isFemale)
            {
                User.Current.isFemaleMascot = true;
            }
            else
            {
                User.Current.isFemaleMascot = false;
            }
        }
    }
}
