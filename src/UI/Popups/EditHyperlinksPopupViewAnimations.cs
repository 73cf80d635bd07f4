/*
 * Resets the popup's animator and then sets its link count and init flag, so each showing starts
 * from the default state.
 */
using UnityEngine;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class EditHyperlinksPopupViewAnimations : MonoBehaviour
    {
        public Animator Animator;

        public void Init(int hyperlinksNumber)
        {
            Animator.Rebind();
            
            Animator.SetFloat("HyperlinksNumber", hyperlinksNumber);
            Animator.SetBool("Init", true);
        }
    }
}
