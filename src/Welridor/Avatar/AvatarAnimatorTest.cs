/*
 * Inspector context-menu entries that forward to the assigned animator, so idle, walk, dance and
 * look-around can be triggered by hand in the editor.
 */
using UnityEngine;

namespace Welridor.Avatar
{
    public class AvatarAnimatorTest : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned in the Inspector, because each menu entry calls it directly.
        /// </summary>
        public AvatarAnimator animator;


        [ContextMenu("Idle")]
        public void Idle()
        {
            animator.Idle();
        }


        [ContextMenu("walk")]
        public void Walk()
        {
            animator.Walk();
        }


        [ContextMenu("Dance")]
        public void Dance()
        {
            animator.Dance();
        }

        [ContextMenu("look")]
        public void Look()
        {
            animator.LookAround();
        }

    }
}
