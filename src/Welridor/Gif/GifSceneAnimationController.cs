using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Welridor;
using UnityEngine.SceneManagement;
using Welridor.Currency;
using Ionic.Zip;


namespace Welridor.Gif
{
    public class GifSceneAnimationController : MonoBehaviour
    {
        public Button[] buttons;

        private static GifSceneAnimationController instance;

        public static GifSceneAnimationController Instance
        {
            get
            {
                // Searches the scene on every access rather than reusing the cached field, so it
                // returns null when the GifLyf scene is not loaded.
                instance = FindObjectOfType<GifSceneAnimationController>();

                return instance;
            }
        }

        public void Playmmakick(Animator m_Anim , GameObject avatar)
        {
            if (m_Anim != null)
            {
                // Each Play method resets the avatar rotation to face forward even when the
                // animator is null.
                m_Anim.StopPlayback();
                m_Anim.Play( "mmakick" );
       
            }
         
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    
        /// <summary>
        /// Gives Punching Bag
        /// </summary>
        public void PlayPunchbag(Animator m_Anim, GameObject avatar)
        {
            if (m_Anim != null)
            {
                m_Anim.StopPlayback();
                m_Anim.Play( "punchingbag" );
       
            }
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    
        /// <summary>
        /// Gives SillyDance
        /// </summary>
        public void PlaySillyDance(Animator m_Anim, GameObject avatar)
        {
            if (m_Anim != null)
            {
                m_Anim.StopPlayback();
                m_Anim.Play( "sillydance" );
       
            }
        
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    
        /// <summary>
        /// Gives macarena Dance
        /// </summary>
        public void PlayMacarenaDance(Animator m_Anim, GameObject avatar)
        {
            if (m_Anim != null)
            {
                m_Anim.StopPlayback();
                m_Anim.Play( "macarenadance" );
       
            }
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    }

    [Serializable]
    class GifAnimationsModal
    {
        public string animName;
        public UnityEngine.UI.Button AnimButton;

    }

}
