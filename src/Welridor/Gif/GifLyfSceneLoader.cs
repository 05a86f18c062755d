/*
 * Opens the additive GifLyf scene and hands the avatar over to it. Start waits two seconds, caches
 * the avatar's Animator and wires the open button. A click disables the main camera, light and UI
 * raycaster, gives the avatar a GIF animator controller chosen by gender, and loads the scene.
 * Once loading finishes, the scene's four buttons are bound to the four animations. When
 * GifSceneManager raises onSceneUnload, the camera, light and raycaster are re-enabled, the avatar
 * gets AvatarManager.Animator.Animator back and idles, and the handler removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using Welridor;
using Welridor.Avatar;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Welridor.Gif{
    public class GifLyfSceneLoader : MonoBehaviour
    {
        [SerializeField] private Button GifOpen;
        [SerializeField] private Camera mainCam;
        [SerializeField] private Light m_light;
        [SerializeField] private GraphicRaycaster graphicRaycaster;
        
        [Header("Animators")]
        [SerializeField] private RuntimeAnimatorController maleGifAnimator;
        [SerializeField] private RuntimeAnimatorController femaleGifFlatAnimator;

        private GifSceneAnimationController  animationController;

        public Animator anim;
        private GameObject m_Avatar;
        
        // Start is called before the first frame update
        IEnumerator Start()
        {
            // Clicks during this delay do nothing, because the button has no listener yet.
            yield return new WaitForSeconds(2f);
     
             animationController = new GifSceneAnimationController();

             // anim is also read by GifSceneManager.Start, so it must be set before the GifLyf
             // scene loads.
             anim = AvatarManager.Animator.gameObject.GetComponent<Animator>();
            
             GifOpen.onClick.AddListener(() =>
             {
                 mainCam.enabled = false;
                 m_light.enabled = false;
                 graphicRaycaster.enabled = false;
                 StartCoroutine(GifLoadedCo());
                 AvatarManager.Animator.GetComponent<Animator>().runtimeAnimatorController = User.Current.isFemale? femaleGifFlatAnimator: maleGifAnimator;
                 m_Avatar = AvatarManager.Animator.gameObject;
                 // The handler subscribes once per click and removes itself in
                 // gifSceneManager_onSceneUnload, so each opening gets one restore.
                 GifSceneManager.onSceneUnload += gifSceneManager_onSceneUnload;
             });
        }

        IEnumerator GifLoadedCo()
        {
            var loadOperation = SceneManager.LoadSceneAsync("GifLyf", LoadSceneMode.Additive);
            
            // Yields one frame at a time until loading completes, so the check below is always
            // true when reached.
            while (!loadOperation.isDone)
            {
                yield return null;
            }

            if (loadOperation.isDone)
            {
                // The instance is looked up only after the scene has loaded, so the scene's
                // controller must have at least four buttons. Index 0 plays mmakick, 1
                // punchingbag, 2 sillydance and 3 macarenadance.
                GifSceneAnimationController.Instance.buttons[0].onClick.AddListener(()=>
                {
                    animationController.Playmmakick(anim , m_Avatar);
                });
            
                GifSceneAnimationController.Instance.buttons[1].onClick.AddListener(()=>
                {
                    animationController.PlayPunchbag(anim, m_Avatar);
                });
            
                GifSceneAnimationController.Instance.buttons[2].onClick.AddListener(()=>
                {
                    animationController.PlaySillyDance(anim , m_Avatar);
                });
            
                GifSceneAnimationController.Instance.buttons[3].onClick.AddListener(()=>
                {
                    animationController.PlayMacarenaDance(anim, m_Avatar);
                });
            }
        }

        void gifSceneManager_onSceneUnload()
        {
            mainCam.enabled = true;
            m_light.enabled = true;
            graphicRaycaster.enabled = true;

            // Both branches assign the same controller, so the result does not depend on the
            // gender flag.
            if (User.Current.isFemale)
            {
                AvatarManager.Animator.GetComponent<Animator>().runtimeAnimatorController =AvatarManager.Animator.Animator;

            }
            else if (!User.Current.isFemale)
            {
                AvatarManager.Animator.GetComponent<Animator>().runtimeAnimatorController =AvatarManager.Animator.Animator;
            }
            
            AvatarManager.Animator.Idle();
            GifSceneManager.onSceneUnload -= gifSceneManager_onSceneUnload;
        }
    }

}
