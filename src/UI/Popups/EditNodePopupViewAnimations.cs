/*
 * Maps the edit-node popup's tab, tag line count and orientation onto Animator parameters, whose
 * names and tab values come from serialized fields.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class EditNodePopupViewAnimations : CachedBehaviour
    {
        [SerializeField] Animator _animator;

        /// <summary>
        /// This stays at the int default of 0 unless it is set in the inspector, while the tags tab
        /// defaults to 1.
        /// </summary>
        [SerializeField] int _nameAndDescriptionTabIndex;
        [SerializeField] string _tabIndexParameterName = "TabIndex";

        [SerializeField] int _tagsTabIndex = 1;
        [SerializeField] string _tagLinesNumberParameterName = "TagLinesNumber";
        [SerializeField] string _orientationParameterName = "Horizontal";

        protected void OnEnable()
        {
            // Rebind returns the animator to its default state each time the object is enabled, so
            // a reopened popup starts from the animator's defaults rather than from the last shown
            // tab.
            _animator.Rebind();
        }

        public void ShowTagsTab()
        {
            _animator.SetInteger(_tabIndexParameterName, _tagsTabIndex);
        }

        public void ShowNameAndDescriptionTab()
        {
            _animator.SetInteger(_tabIndexParameterName, _nameAndDescriptionTabIndex);
        }

        public void ShowTagLinesNumber(int linesNumber)
        {
            _animator.SetFloat(_tagLinesNumberParameterName, linesNumber);
        }

        public void SetOrientation(bool isHorizontal)
        {
            _animator.SetBool(_orientationParameterName, isHorizontal);
        }
    }
}
