/*
 * Opens the female or male closet window, chosen by the current user's isFemale flag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


namespace Welridor
{
    [Serializable]
    public class ClosetNavigator: MonoBehaviour
    {
        public Window maleCloset;
        public Window femaleCloset;
        public void OpenCloset()
        {
            var closet = User.Current.isFemale ? femaleCloset : maleCloset;
            closet.OpenWindow();

        }
    }
}
