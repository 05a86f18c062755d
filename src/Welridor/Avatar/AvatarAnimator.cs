using UnityEngine;
using Welridor.Items;

namespace Welridor.Avatar
{
    /// <summary>
    /// Plays the avatar's animation states on the Animator of the same object. Animator is the
    /// avatar's own controller, kept so a scene that swaps the controller can put it back.
    /// </summary>
    public class AvatarAnimator : MonoBehaviour
    {
        private UnityEngine.Animator m_Animator;
        private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController Animator
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Animator.runtimeAnimatorController = value;
            }
        }

        private void Awake()
        {
            m_Animator = GetComponent<UnityEngine.Animator>();
            m_Controller = m_Animator.runtimeAnimatorController;
        }

        private void OnEnable()
        {
            ShoeManager.HeelShoes += SetisHeeled;
        }

        private void OnDisable()
        {
            ShoeManager.HeelShoes -= SetisHeeled;
        }

        public void Idle()
        {
            m_Animator.Play("idle");
        }

        public void Walk()
        {
            m_Animator.Play("walk");
        }

        public void Dance()
        {
            m_Animator.Play("dance");
        }

        public void LookAround()
        {
            m_Animator.Play("lookaround");
        }

        /// <summary>
        /// Heeled shoes switch the avatar to its heeled stance.
        /// </summary>
        public void SetisHeeled(bool isHeeled)
        {
            m_Animator.SetBool("isHeeled", isHeeled);
        }
    }
}
