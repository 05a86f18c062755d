/*
 * Drives a looping sprite animation shown under animHolder and, separately, opens and closes a
 * cloth upload animation. Global finds the first LoadingScreen in the scene on first use and
 * caches it in the static m_Global.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor
{
    public class LoadingScreen : MonoBehaviour
    {
        public bool isGlobal;
        public ClothUploadAnimation UploadAnim;

        public static LoadingScreen Global
        {
            get
            {
                // A cached object that was destroyed compares equal to null, so the lookup runs
                // again.
                if (m_Global == null)
                {
                    m_Global = FindObjectOfType<LoadingScreen>();
                }
                return m_Global;
            }
        }

        public static LoadingScreen m_Global;

        public Sprite[] sprites;
        /// <summary>
        /// Seconds each sprite stays up; with four sprites and 0.1, a full cycle takes 0.4 seconds.
        /// </summary>
        public float animationSpeed;
        public GameObject img;
        Coroutine anim;

        [ContextMenu("asd")]
        public void playAnim()
        {
            animHolder.SetActive(true);
            // Stopping the previous run first keeps a single loop writing to img.
            if (anim != null)
                StopCoroutine(anim);
            anim = StartCoroutine(PlayAnimation());
        }

        public GameObject animHolder;
        public IEnumerator PlayAnimation()
        {
            // Runs until the object is disabled or destroyed, or the next play replaces it; Stop
            // only hides the holder.
            while (true)
            {
                foreach (var s in sprites)
                {
                    img.GetComponent<Image>().sprite = s;
                    yield return new WaitForSeconds(animationSpeed);
                }
            }
        }

        public void PlayClothUpload() {
            UploadAnim.Open();
        }

        public void StopClothUpload() {
            UploadAnim.Close();
        }

        [ContextMenu("Stop")]
        public void Stop()
        {
            animHolder.SetActive(false);
        }
    }
}
