/*
 * Drives premium-pack purchases, the rewarded-ad button, the EEA consent reward, promo codes, the
 * rate-app prompt and screen capture through the built scene, pressing the same buttons a user
 * would. Each test starts with StartApp, and most open a new map before reaching an action through
 * ClickMindMapPopupButton, which finds a button by its localized action name. State carried
 * between tests lives in BillingManager, UserConsentUtility, UnityPlayerActivity and PlayerPrefs;
 * the constructor and Dispose both reset these, so each test begins unpaid, unconsented and
 * unrated. Popups open and close over several frames, so the tests wait with RunUntil or fixed
 * frame counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android;
using Player;
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.UI;
using Scripts.UI.Components;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    /// <summary>
    /// Premium packs, purchases, consent, promo codes, rating and screen capture, played from the
    /// controls a user touches. The billing stand-in answers unpaid; only these tests' own calls buy.
    /// </summary>
    public class PremiumJobsTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Product id given to BillingManager; buying it unlocks both MultipleRoots and
        /// ScreenCapture.
        /// </summary>
        private const string PackId = "premium_features";

        /// <summary>
        /// PlayerPrefs keys for consent, remaining temporary premium time, rating state and session
        /// counts. FirstTimeFlowTimes is not listed, so the past-first-run state set by SceneTest
        /// survives between tests.
        /// </summary>
        private static readonly string[] SavedKeys =
        {
            "_eea_user_consent", "IsConsentGrantedEarlier", "UnlockPremiumFeaturesTimeLeft", "IsAppRated", "SessionsNumber",
            "ErrorSessionsNumber", "UserRateAppEngagementTimes", "LastRateAppEngagementDateTime", "UserStoreRatingPopupGroup"
        };

        public PremiumJobsTests()
        {
            // xUnit creates a new instance for each test and disposes it afterwards, so resetting
            // here too clears anything an earlier run or another test class left behind.
            Dispose();
        }

        /// <summary>Leaves the device as unpaid, unconsented and unrated for the next test.</summary>
        public void Dispose()
        {
            BillingManager.Reset();
            UserConsentUtility.Reset();
            UnityPlayerActivity.Reset();
            foreach (var key in SavedKeys)
            {
                PlayerPrefs.DeleteKey(key);
            }
            // Writes the deletions to storage, so the next scene cannot read stale values.
            PlayerPrefs.Save();
        }

        [Fact]
        public void BuyingThePackUnlocksTheFeaturesOnlyAfterThePurchase()
        {
            var scene = StartApp();
            var premium = scene.Get<PremiumFeaturesManager>();
            OpenNewMap(scene, "Plans");
            var view = OpenPackPopup(scene);

            // Learn more opens a features popup on top of the pack popup; Escape returns to the
            // pack popup, and the extra frame lets it settle before the next click.
            Click(view, "_learnMoreButton");
            Assert.IsType<SinglePackPremiumFeaturesPopup>(scene.PopupsManager.OpennedPopup);
            Input.QueueKeyDown(KeyCode.Escape);
            RunUntil(() => scene.PopupsManager.OpennedPopup is SinglePremiumPackPopup);
            Frames(1);

            // This first attempt is not approved: a flow is recorded, but nothing unlocks and the
            // pack popup stays open.
            Click(view, "_purchasePackButton");
            Frames(2);
            Assert.Equal(new[] { PackId }, BillingManager.PurchaseFlows);
            Assert.IsType<SinglePremiumPackPopup>(scene.PopupsManager.OpennedPopup);
            Assert.False(premium.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots));

            // With the id approved, the second click's flow succeeds and closes the popup. Two
            // recorded flows means one per click.
            BillingManager.ApprovePurchase(PackId);
            Click(view, "_purchasePackButton");
            RunUntil(() => scene.PopupsManager.OpennedPopup == null);
            Assert.Equal(2, BillingManager.PurchaseFlows.Count);
            Assert.True(premium.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots));
            Assert.True(premium.IsFeatureUnlocked(PremiumFeatureType.ScreenCapture));
        }

        [Fact]
        public void RewardedAdButtonStaysOffWithoutALoadedAd()
        {
            var scene = StartApp();
            var premium = scene.Get<PremiumFeaturesManager>();
            OpenNewMap(scene, "Plans");
            var view = OpenPackPopup(scene);
            Frames(5);

            var button = (Button)Field(view, "_watchRewardedAdButton");
            Assert.False(button.interactable);
            // A non-interactable Button ignores the pointer click. onClick.Invoke skips that
            // check, so it tests whether the handler itself grants anything without a loaded ad.
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            button.onClick.Invoke();
            Frames(5);
            Assert.False(button.interactable);
            Assert.False(premium.IsTemporaryPremiumActivated);
            Assert.False(premium.IsFeatureUnlocked(PremiumFeatureType.ImageNodes));
        }

        [Fact]
        public void ConsentInTheEeaGrantsTemporaryPremiumThatRunsOut()
        {
            // Set before StartApp so the consent manager reads EEA at startup, as the next
            // assertion confirms.
            UserConsentUtility.IsUserInEea = true;
            var scene = StartApp();
            var premium = scene.Get<PremiumFeaturesManager>();
            OpenNewMap(scene, "Plans");
            Assert.True(scene.Get<UserConsentManager>().IsUserInEea);
            // The set reward time, shortened so the test can watch it run out.
            premium.TemporaryPremiumRewardForUserConsent = 1.5f;

            ClickMindMapPopupButton(scene, "private_data");
            RunUntil(() => scene.PopupsManager.OpennedPopup is RequestEEAUserConsentPopup);
            Frames(1);
            Click(scene.Find<RequestEEAUserConsentPopupView>(), "_acceptButton");
            // Consent is stored as soon as the button is pressed. The -1 default tells a missing
            // key apart from a stored 0. Premium only starts after the popup has closed.
            Assert.Equal(1, PlayerPrefs.GetInt("_eea_user_consent", -1));
            Assert.False(premium.IsTemporaryPremiumActivated);
            RunUntil(() => scene.PopupsManager.OpennedPopup == null);

            RunUntil(() => premium.IsTemporaryPremiumActivated, 200);
            Assert.True(premium.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots));
            var timer = scene.Find<TemporaryPremiumTimer>();
            var timerImage = (Image)Field(timer, "_timerImage");
            Frames(2);
            Assert.True(((Canvas)Field(timer, "_canvas")).enabled);
            var fill = timerImage.fillAmount;
            // Sleeping 300 ms uses up about a fifth of the 1.5 s reward. For example, a fill of
            // 0.95 should fall to about 0.75; the test only requires that it drop by at least 0.1
            // and stay above 0.01.
            System.Threading.Thread.Sleep(300);
            Frames(1);
            Assert.InRange(timerImage.fillAmount, 0.01f, fill - 0.1f);

            // Waits out the rest of the 1.5 s. The timer's canvas then has up to 60 frames to
            // hide.
            RunUntil(() => !premium.IsTemporaryPremiumActivated, 5000);
            Assert.False(premium.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots));
            RunUntil(() => !((Canvas)Field(timer, "_canvas")).enabled, 60);
        }

        [Fact]
        public void PromoCodeTheAppDoesNotHoldIsRefused()
        {
            // Requested before startup. The pause and resume that follow also run any handling
            // done when the app returns to the foreground.
            UnityPlayerActivity.RequestedPromoCode = "FREE-PREMIUM";
            var scene = StartApp();
            var premium = scene.Get<PremiumFeaturesManager>();
            Frames(2);
            EngineLoop.SendApplicationPause(true);
            EngineLoop.SendApplicationPause(false);
            Frames(2);

            Assert.Null(scene.PopupsManager.OpennedPopup);
            Assert.False(premium.IsPackUnlocked(premium.PremiumFeaturePacks.First()));
            Assert.False(premium.IsFeatureUnlocked(PremiumFeatureType.MultipleRoots));
        }

        [Fact]
        public void RatePromptOfTheUsersGroupReachesFeedbackAndRatingOnce()
        {
            // Group A and a session count of 2 are preset, so this session shows the A variants of
            // the prompt.
            UserSaveDataManager.UserStoreRatingPopupGroup = "A";
            UserSaveDataManager.SessionsNumber = 2;

            var scene = StartRateSession();
            RunUntil(() => scene.PopupsManager.OpennedPopup is FeedbackPopup, 3000);
            Assert.Equal(Popups.FeedbackA, scene.PopupsManager.OpennedPopup.PopupType);
            Frames(1);
            Click(scene.PopupsManager.OpennedPopup.View, "_unsatisfiedButton");
            Assert.Equal(Popups.SendReportA, scene.PopupsManager.OpennedPopup.PopupType);
            Click(scene.PopupsManager.OpennedPopup.View, "_sendReport");
            // Exactly one feedback call is allowed; its first three arguments are address, subject
            // and body.
            var feedback = Assert.Single(UnityPlayerActivity.CallsTo("SendFeedback"));
            Assert.Equal(new object[] { "feedback@example.com", "Feedback on the mind map app",
                "Tell us what went wrong or what you would like to see changed:" }, feedback.Args.Take(3));

            // A week later the user is asked again, and rates the app.
            UserSaveDataManager.LastRateAppEngagementDateTime = DateTime.UtcNow.AddDays(-8);
            // Eight days after the last engagement the prompt shows again, and this time the user
            // reaches the store rating.
            scene = StartRateSession();
            RunUntil(() => scene.PopupsManager.OpennedPopup is FeedbackPopup, 3000);
            Frames(1);
            Click(scene.PopupsManager.OpennedPopup.View, "_satisfiedButton");
            Assert.Equal(Popups.RateAppA, scene.PopupsManager.OpennedPopup.PopupType);
            Click(scene.PopupsManager.OpennedPopup.View, "_yesButton");
            Assert.Single(UnityPlayerActivity.CallsTo("RateApp"));

            // Even 60 days later, a user who has rated the app gets a controller that starts
            // disabled.
            UserSaveDataManager.LastRateAppEngagementDateTime = DateTime.UtcNow.AddDays(-60);
            scene = StartRateSession();
            Assert.False(scene.Find<ShowRateAppController>().enabled);
        }

        [Fact]
        public void ScreenCaptureSharesTheChosenImageWatermarkedUntilBought()
        {
            var scene = StartApp();
            OpenNewMap(scene, "Plans");
            var captureButton = scene.Get<ScreenCaptureButton>();
            var shots = scene.Get<ScreenShotManagerBase>();
            // AddComponent on an active object runs OnEnable at once, which raises the count to 1;
            // it is set back to 0 so that only shows caused by capturing are counted.
            var watermarkShown = scene.Get<ScreenShotWaterMark>().gameObject.AddComponent<ShownCounter>();
            watermarkShown.Times = 0;

            Click(captureButton, "_button");
            Assert.IsType<ScreenCapturePopup>(scene.PopupsManager.OpennedPopup);
            Assert.Equal(1, watermarkShown.Times);
            Assert.Equal("Made with a 3D mind map app", Field<TMPro.TMP_Text>(scene.Get<ScreenShotWaterMark>(), "_text").text);
            Assert.True(File.Exists(shots.ScreenShotWithBackground));
            Assert.True(File.Exists(shots.ScreenShotWithoutBackground));
            Assert.NotEqual(shots.ScreenShotWithBackground, shots.ScreenShotWithoutBackground);
            // LoadImage replaces the 2x2 size, so comparing the width shows the capture covers the
            // full screen width.
            var image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(shots.ScreenShotWithoutBackground)));
            Assert.Equal(Screen.width, image.width);

            Frames(1);
            var popupView = scene.Find<ScreenCapturePopupView>();
            // The transparent-background option is a nested component with its own _button field.
            Click(Field(popupView, "_selectTransparentBackgroundButton"), "_button");
            Click(popupView, "_saveButton");
            var share = Assert.Single(UnityPlayerActivity.CallsTo("ShareFile"));
            Assert.Equal(shots.ScreenShotWithoutBackground, share.Args[0]);

            RunUntil(() => scene.PopupsManager.OpennedPopup == null);
            // After the purchase, a second capture must not show the watermark, so the count stays
            // at 1.
            BillingManager.MakePurchase(PackId);
            Click(captureButton, "_button");
            Assert.Equal(1, watermarkShown.Times);
        }

        /// <summary>
        /// Counts how many times the GameObject it is attached to is enabled.
        /// </summary>
        private sealed class ShownCounter : MonoBehaviour
        {
            public int Times;

            private void OnEnable()
            {
                Times++;
            }
        }

        /// <summary>Starts a session with the scene's rate prompt delays shortened to a tenth of a second.</summary>
        private static BuiltScene StartRateSession()
        {
            var scene = StartApp();
            var controller = scene.Find<ShowRateAppController>();
            // The two delays are private, so reflection sets them to 0.1 s.
            typeof(ShowRateAppController).GetField("_delayBeforeShouldShowRateAppCheck", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, 0.1f);
            typeof(ShowRateAppController).GetField("_delayAfterUserActions", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, 0.1f);
            // Toggling enabled reruns OnEnable, so a wait already begun with the longer delays
            // restarts with the short ones. A disabled controller stays disabled, and the last
            // rating check relies on that.
            if (controller.enabled)
            {
                controller.enabled = false;
                controller.enabled = true;
            }
            return scene;
        }

        private static SinglePremiumPackPopupView OpenPackPopup(BuiltScene scene)
        {
            ClickMindMapPopupButton(scene, "mind_map_popup_premium_features");
            RunUntil(() => scene.PopupsManager.OpennedPopup is SinglePremiumPackPopup);
            Frames(1);
            return scene.Find<SinglePremiumPackPopupView>();
        }

        /// <summary>Opens the map's main popup from the menu title and clicks the button of that action.</summary>
        private static void ClickMindMapPopupButton(BuiltScene scene, string actionKey)
        {
            // The main popup needs one frame to build its buttons before they can be searched.
            Click(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton");
            Frames(1);
            var actionName = scene.Get<Scripts.Localization.LocalizationManager>()[actionKey];
            // Only active buttons are searched. Single throws if no button, or more than one, has
            // the localized name.
            var button = UnityEngine.Object.FindObjectsOfType<MindMapPopupButton>(false)
                .Single(b => ((MindMapActionButtonData)Field(b, "_data")).ActionName == actionName);
            Click(button, "_button");
        }
    }
}
