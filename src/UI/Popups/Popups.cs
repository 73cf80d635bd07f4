/*
 * Popup identifiers with explicit integer values. None is -1, so the enum's default of 0 is
 * DynamicRadialPopup rather than None, and a variable meaning no popup must be set to None
 * explicitly. Values from 0 through 40 run without gaps.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public enum Popups
    {
        // ReSharper disable InconsistentNaming
        None = -1,
        DynamicRadialPopup = 0,
        EditNodePopup = 1,
        YesNoPopup = 2,
        DropDownPopup = 3,
        InputPopup = 4,
        MessagePopup = 5,
        PredefinedRadialPopup = 6,
        ImportImagePopup = 7,
        CropImage = 8,
        EditNodeImagePopup = 9,
        BuyPremiumFeaturePopup = 10,
        PremiumFeaturesPopup = 11,
        MindMapPopup = 12,
        AllowARPermissionsPopup = 13,
        EditHyperlinks = 14,
        FilterByTag = 15,
        PremiumPacks = 16,
        FeedbackA = 17,
        FeedbackB = 18,
        RateAppA = 19,
        RateAppB = 20,
        SendReportA = 21,
        SendReportB = 22,
        RateAppC = 23,
        RateAppD = 24,
        FindingCastDevices = 25,
        CastDevices = 26,
        CastConnecting = 27,
        CastDisconnect = 28,
        CastDeviceNotFound = 29,
        ImportedImages = 30,
        DownloadingImage = 31,
        MessageWithCheckBoxPopup = 32,
        YesNoCheckbox = 33,
        ViewImage = 34,
        InputWithHint = 35,
        DescriptionPopup = 36,
        ScreenCapture = 37,
        AddWebLink = 38,
        OutlineEdit = 39,
        RequestEEAUserConsent = 40,

        /// <summary>
        /// These three sit apart from the 0 to 40 run, so the values are not contiguous and cannot
        /// index an array sized by member count.
        /// </summary>
        ImportMindMapBackground = 10035,
        SinglePremiumPack = 10036,
        SinglePackFeatures = 10037
        // ReSharper restore InconsistentNaming
    }
#pragma warning restore
}
