using DG.Tweening;

namespace Scripts.UI.Popups
{
    public partial class OutlineEditPopupView
    {
        public void ShowSearchPanel()
        {
            // The input field shrinks to make room for the search panel, which is shown once the
            // tween ends.
            DOTween.Kill(_searchInputFieldRectTransform);
            _searchInputFieldRectTransform.DOSizeDelta(_searchInputFieldShrinkedSize, _searchInputFieldTweenDuration)
                .SetAutoKill()
                .OnComplete(OnSearchInputFieldShrinked);
        }

        public void HideSearchPanel()
        {
            DOTween.Kill(_searchInputFieldRectTransform);
            _searchPanelCanvas.enabled = false;
            _searchByText.gameObject.SetActive(true);
            _searchInputFieldRectTransform.DOSizeDelta(_searchInputFieldStretchedSize, _searchInputFieldTweenDuration)
                .SetAutoKill();
        }
    }
}
