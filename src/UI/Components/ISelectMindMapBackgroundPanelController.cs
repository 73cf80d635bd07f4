/*
 * Gives the background panel its images, the selected one and the add button's data, and takes
 * back its select, delete, reorder and closing events.
 */
using System.Collections.Generic;
using Scripts.MindMap.Resources;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Controller behind SelectMindMapBackgroundPanelView; the view sets View in its Init.
    /// </summary>
    public interface ISelectMindMapBackgroundPanelController
    {
        SelectMindMapBackgroundPanelView View { get; set; }
        List<BackgroundImageData> BackgroundImages { get; }
        string SelectedImageId { get; }
        PremiumFeatureButtonData AddNewBackgroundButtonData { get; }

        void OnSelectBackgroundImage(BackgroundImageData imageData);
        void OnDeleteBackgroundImage(BackgroundImageData imageData);
        /// <summary>
        /// Reports one image's new position in the order, not the whole reordered list.
        /// </summary>
        void OnBackgroundItemsOrderChanged(BackgroundImageData imageData, int newOrder);
        void OnBeforeViewClosed();
    }
}
