/*
 * Lets the user pick a gender with two mascot images and saves the choice. The selected mascot
 * turns white while the other keeps its own tint, and Open starts with female selected. Done
 * copies the choice into User.Current, sends it to the API with the email or a placeholder text,
 * writes the user and raises OnDone.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welridor
{
    public class GenderScreen : MonoBehaviour
    {
        public UnityEvent OnFemaleSelect;
        public UnityEvent OnMaleSelect;
        [HideInInspector] public UnityEvent OnDone;

        public Image MaleMascot;
        public Image FemaleMascot;
        public Color femaleColor;
        public Color maleColor;

        /// <summary>
        /// Holds the last selection; Open sets it through FemaleSelection, so after Open, Done
        /// always sends an explicit choice.
        /// </summary>
        bool isFemale;

        public void Open()
        {
            gameObject.Show();
            MaleMascot.color = maleColor;
            FemaleMascot.color = femaleColor;
            FemaleSelection();
        }

        public void FemaleSelection()
        {
            FemaleMascot.color = Color.white;
            MaleMascot.color = maleColor;
            isFemale = true;
            OnFemaleSelect.Invoke();
        }

        public void MaleSelection()
        {
            MaleMascot.color = Color.white;
            FemaleMascot.color = femaleColor;
            isFemale = false;
            OnMaleSelect.Invoke();
        }


        public void Done()
        {
            User.Current.isFemale = isFemale;
            // A null email is replaced by a fixed text, so the call still goes out.
            if(User.Current.email != null)
            {
                API.SetGender(User.Current.isFemale, User.Current.email);
            }
            else
            {
                API.SetGender(User.Current.isFemale, "Email not set");
            }
            UserUtility.WriteCurrentUser();
            OnDone.Invoke();
            gameObject.Hide();
        }
    }

}
