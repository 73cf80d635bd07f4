/*
 * A service button that, on click, captures the mind map and shows a popup holding two captures,
 * one without and one with the background. The capture work is done by ScreenShotManagerBase, and
 * PopupsManager queues the popup.
 */
using System;
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
public class ScreenCaptureButton : CachedBehaviour, IService
{
    [SerializeField]
    private Button _button;

    private ScreenShotManagerBase _mm3DScreenShotManager;
    private ImportImageManager _importImageManager;
    private PopupsManager _popupsManager;

    public Type ServiceType => GetType();

    private void Awake()
    {
        _button.onClick.AddListener(OnClicked);
        _mm3DScreenShotManager = ServiceLocator.Resolve<ScreenShotManagerBase>();
        _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
        _popupsManager = ServiceLocator.Resolve<PopupsManager>();
    }

    private void OnClicked()
    {
        _mm3DScreenShotManager.MakeScreenShot();
        // Both screenshot properties are read right after MakeScreenShot within the same click,
        // then passed to the popup in the order without-background, with-background.
        ScreenCapturePopup popup = new ScreenCapturePopup(_mm3DScreenShotManager.ScreenShotWithoutBackground, _mm3DScreenShotManager.ScreenShotWithBackground);
        _popupsManager.RequestShowPopup(popup);
    }
}
}
