/*
 * Controller for the background-selection panel. It copies the background list, tracks the
 * selected id and forwards select, delete and reorder actions to BackgroundImagesManager. Its
 * add-background button opens the import popup if the custom-background feature is unlocked, and a
 * premium packs popup if not. The constructor subscribes to selection changes, so View must be set
 * before one arrives and OnBeforeViewClosed must be called to unsubscribe.
 */
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.MindMap.Resources;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.UI.Components
{
public class SelectMindMapBackgroundPanel : ISelectMindMapBackgroundPanelController
{
    private readonly BackgroundImagesManager _backgroundImagesManager;
    private readonly PremiumFeaturesManager  _premiumFeaturesManager;
    private readonly PopupsManager                      _popupsManager;
    private readonly PopupsFactory                      _popupsFactory;
    
    public SelectMindMapBackgroundPanel()
    {
        _popupsFactory = ServiceLocator.Resolve<PopupsFactory>();
        _backgroundImagesManager = ServiceLocator.Resolve<BackgroundImagesManager>();
        _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
        UIConfig uiConfig = ServiceLocator.Resolve<UIConfig>();
        _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        
        // A separate list, so adding or removing here doesn't change the manager's collection, and
        // later manager changes aren't seen here.
        BackgroundImages = new List<BackgroundImageData>(_backgroundImagesManager.BackgroundImages);
        // The premium marker is decided once here and is not refreshed if the feature is unlocked
        // later.
        AddNewBackgroundButtonData = new PremiumFeatureButtonData
        {
            OnClickedAction = OnAddNewBackground,
            ShouldShowPremiumIndicator = !_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.CustomBackground),
            Icon = uiConfig[IconId.AddCustomBackground]
        };
        
        SelectedImageId = _backgroundImagesManager.SelectedBackgroundImageData.Id;
        
        _backgroundImagesManager.OnSelectedBackgroundChangedEvent += OnSelectedBackgroundChanged;
    }

    private void OnSelectedBackgroundChanged(BackgroundImageData imageData)
    {
        SelectedImageId = imageData.Id;
        View.OnSelectedBackgroundItemChanged(imageData);
    }

    private void OnAddNewBackground(PremiumFeatureButtonData obj)
    {
        // Checked again at click time, so an unlock after construction opens the import popup even
        // if the marker still shows.
        if (_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.CustomBackground) == true)
        {
            ImportMindMapBackgroundPopup importMindMapBackgroundPopup = new ImportMindMapBackgroundPopup();
            _popupsManager.RequestShowPopup(importMindMapBackgroundPopup);
        }
        else
        {
            _popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.Popups.None));
        }
    }

    public SelectMindMapBackgroundPanelView View { get; set; }
    public List<BackgroundImageData>        BackgroundImages { get; private set; }
    public string                           SelectedImageId { get; private set; }
    public PremiumFeatureButtonData         AddNewBackgroundButtonData { get; private set; }

    public void OnSelectBackgroundImage(BackgroundImageData imageData)
    {
        _backgroundImagesManager.SelectBackground(imageData.Id);
        // If SelectBackground raises the change event, OnSelectedBackgroundChanged sets this same
        // id as well.
        SelectedImageId = imageData.Id;
    }

    public void OnDeleteBackgroundImage(BackgroundImageData imageData)
    {
        _backgroundImagesManager.DeleteImage(imageData.Id);
        // Deletion is saved at once, while SetImageOrder below is not followed by a save here.
        _backgroundImagesManager.SaveChangesToImages();

        if (View != null)
        {
            View.RemoveItem(imageData);
        }
    }

    public void OnBackgroundItemsOrderChanged(BackgroundImageData imageData, int newOrder)
    {
        _backgroundImagesManager.SetImageOrder(imageData.Id, newOrder);
    }

    public void OnBeforeViewClosed()
    {
        _backgroundImagesManager.OnSelectedBackgroundChangedEvent -= OnSelectedBackgroundChanged;
    }
}
}
