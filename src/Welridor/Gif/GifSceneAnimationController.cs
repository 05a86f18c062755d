/*
 * Plays one of four named animator states on the avatar. Each Play method stops animator playback
 * mode, jumps to its state and resets the avatar's local rotation to identity. The state names
 * must match the ones GifSceneManager.PlayAnimSwitch checks when it restarts a clip for capture.
 * Instance searches the loaded scenes on every access.
 */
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
                // FindObjectOfType runs on every get and overwrites the static field, so the
                // result is null when no such component is loaded.
                instance = FindObjectOfType<GifSceneAnimationController>();

                return instance;
            }
        }

        public void Playmmakick(Animator animator , GameObject avatar)
        {
            // A null animator skips only the state change; avatar is still used below, so it must
            // not be null.
            if (animator != null)
            {
                animator.StopPlayback();
                animator.Play( "mmakick" );
       
            }
         
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    
        /// <summary>
        /// Gives Punching Bag
        /// </summary>
        public void PlayPunchbag(Animator animator, GameObject avatar)
        {
            if (animator != null)
            {
                animator.StopPlayback();
                animator.Play( "punchingbag" );
       
            }
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    
        /// <summary>
        /// Gives SillyDance
        /// </summary>
        public void PlaySillyDance(Animator animator, GameObject avatar)
        {
            if (animator != null)
            {
                animator.StopPlayback();
                animator.Play( "sillydance" );
       
            }
        
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    
        /// <summary>
        /// Gives macarena Dance
        /// </summary>
        public void PlayMacarenaDance(Animator animator, GameObject avatar)
        {
            if (animator != null)
            {
                animator.StopPlayback();
                animator.Play( "macarenadance" );
       
            }
            avatar.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    }

    /// <summary>
    /// Serializable pairing of an animation state name with the button that triggers it, for use in
    /// the Inspector.
    /// </summary>
    [Serializable]
    class GifAnimationsModel
    {
        public string animName;
        public UnityEngine.UI.Button AnimButton;

    }

}
