/*
 * Drives the running app through queued touches, key presses, native callbacks and pause events.
 * It checks camera movement, menus, popups, saved settings, and what the Android, permissions,
 * notifications and analytics classes record. Tests open a map with OpenNewMap or OpenMapFile,
 * press popup actions through MindMapPopupAction, and build gestures with Hold and TwoFingers,
 * placing them on nodes with OnScreen. Tests that change PlayerPrefs, the assets folder or static
 * platform state restore it in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Player;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.UI.Components;
using Scripts.UI.FirstTimeFlowTutorial;
using Scripts.UI.Menus;
using Scripts.Utils;
using Scripts.UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    public class InputAndDeviceJobsTests : SceneTest
    {
        /// <summary>
        /// Starts the app, creates and opens a map named Plan, then waits for the edit menu and 30
        /// more frames.
        /// </summary>
        private static BuiltScene OpenNewMap()
        {
            var scene = StartApp();
            var manager = scene.Get<MindMapManager>();
            manager.OpenMap(manager.CreateNewMap("Plan"));
            RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu);
            Frames(30);
            return scene;
        }

        /// <summary>
        /// Writes the given node elements inside a map named Two to two.mindmapar in MapsFolder and
        /// opens that file. It then waits for the edit menu and 30 frames.
        /// </summary>
        private static BuiltScene OpenMapFile(string nodes)
        {
            var scene = StartApp();
            var path = Path.Combine(MapsFolder, "two.mindmapar");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Two\">" + nodes + "</map>");
            scene.Get<MindMapManager>().OpenMap(path);
            RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu);
            Frames(30);
            return scene;
        }

        /// <summary>Opens the mind map popup from the menu title and presses the action with this label key.</summary>
        private static void MindMapPopupAction(BuiltScene scene, string key)
        {
            // Opens the popup only when it is not already the open one, so consecutive actions can
            // reuse it.
            if (!(scene.PopupsManager.OpennedPopup is MindMapPopup))
            {
                Click(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton");
                Frames(2);
            }
            string label = scene.Get<LocalizationManager>()[key];
            // The null check skips buttons without data; the first button whose action name equals
            // the localized label is pressed.
            var button = scene.Find<MindMapPopupView>().GetComponentsInChildren<MindMapPopupButton>()
                .First(b => Field<MindMapActionButtonData>(b, "_data")?.ActionName == label);
            Click(button, "_button");
            Frames(2);
        }

        private static NodeCore Root(BuiltScene scene)
        {
            var layout = scene.Get<MindMapLayoutManager>();
            return layout.GetNodeCore(layout.RootNodes.First().ID);
        }

        /// <summary>
        /// Touches down, queues stationary frames until the given seconds of wall-clock time have
        /// passed (sleeping 10 ms between frames), then releases at the same point. With 1.1, the
        /// finger stays down for at least 1.1 real seconds.
        /// </summary>
        private static void Hold(Vector2 position, float seconds)
        {
            Input.QueueFrame(new Touch { phase = TouchPhase.Began, position = position });
            Frames(1);
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Input.QueueFrame(new Touch { phase = TouchPhase.Stationary, position = position });
                Frames(1);
                Thread.Sleep(10);
            }
            Input.QueueFrame(new Touch { phase = TouchPhase.Ended, position = position });
            Frames(1);
        }

        /// <summary>Two fingers moving from their starts by their own offsets in equal steps.</summary>
        private static void TwoFingers(Vector2 from1, Vector2 by1, Vector2 from2, Vector2 by2, int steps)
        {
            // Queues one Began frame, then steps Moved frames, then one Ended frame. Step i sits
            // at i/steps of each finger's offset and reports a delta of offset/steps. Running
            // steps + 2 frames plays every queued frame.
            Input.QueueFrame(new Touch { fingerId = 0, phase = TouchPhase.Began, position = from1 },
                new Touch { fingerId = 1, phase = TouchPhase.Began, position = from2 });
            for (var i = 1; i <= steps; i++)
            {
                Input.QueueFrame(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = from1 + by1 * i / steps, deltaPosition = by1 / steps },
                    new Touch { fingerId = 1, phase = TouchPhase.Moved, position = from2 + by2 * i / steps, deltaPosition = by2 / steps });
            }
            Input.QueueFrame(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = from1 + by1 },
                new Touch { fingerId = 1, phase = TouchPhase.Ended, position = from2 + by2 });
            Frames(steps + 2);
        }

        private static Vector2 OnScreen(BuiltScene scene, Vector3 world)
        {
            // Projects the point through the scene camera and drops the depth.
            Vector3 screen = scene.Camera.WorldToScreenPoint(world);
            return new Vector2(screen.x, screen.y);
        }

        [Fact]
        public void TapOnANodeFocusesItAndOpensTheNodeMenuLongPressTogglesTheRotationCentre()
        {
            var scene = OpenMapFile("<node ID=\"1\" TEXT=\"Root\"><node ID=\"2\" TEXT=\"Child\" POSITION=\"right\" /></node>");
            var root = Root(scene);
            var child = scene.Get<MindMapLayoutManager>().GetNodeCore("2");
            var camera = scene.Camera.transform;
            // The camera is moved off the child first, so the distance check below shows that the
            // tap moved it.
            camera.position = new Vector3(1f, 0.5f, -10f);
            Input.QueueTap(OnScreen(scene, child.CachedTransform.position));
            RunUntil(() => scene.PopupsManager.OpennedPopup is NodeRadialPopup, 300);
            // Focusing puts the camera 10 units back along its forward axis from the child, within
            // 0.1.
            Assert.True(Vector3.Distance(camera.position, child.CachedTransform.position - camera.forward * 10f) <= 0.1f);
            scene.PopupsManager.OpennedPopup.View.Close();
            Frames(30);

            var selector = scene.Get<MindMapRotationCenterSelector>();
            // A 1.1-second hold on the root makes it the rotation centre, and a second hold clears
            // it; neither hold opens a popup.
            Hold(OnScreen(scene, root.CachedTransform.position), 1.1f);
            Assert.Equal(root.Node.ID, selector.RotatioCenter?.ID);
            Hold(OnScreen(scene, root.CachedTransform.position), 1.1f);
            Assert.Null(selector.RotatioCenter);
            Frames(5);
            Assert.Null(scene.PopupsManager.OpennedPopup);

            // Pinched out past 10 units from the map, a tap still reaches the node.
            TwoFingers(new Vector2(240, 960), new Vector2(250, 0), new Vector2(840, 960), new Vector2(-250, 0), 10);
            // The fingers start 600 pixels apart and end 100 apart. The test waits, with a limit
            // of 300, for the camera to be more than 12 units from the root before tapping.
            RunUntil(() => Vector3.Distance(camera.position, root.CachedTransform.position) > 12f, 300);
            Input.QueueTap(OnScreen(scene, root.CachedTransform.position));
            RunUntil(() => scene.PopupsManager.OpennedPopup is NodeRadialPopup, 300);
        }

        [Fact]
        public void DragPansPinchZoomsTwoFingerDragRotates()
        {
            var scene = OpenNewMap();
            var camera = scene.Camera.transform;
            var start = camera.position;
            // A 200-pixel drag to the left moves the camera right by more than half a unit without
            // changing its depth.
            Input.QueueDrag(new Vector2(540, 960), new Vector2(340, 960), 10);
            Frames(200);
            Assert.True(camera.position.x > start.x + 0.5f && Mathf.Abs(camera.position.z - start.z) < 0.01f);

            var afterPan = camera.position;
            // The fingers spread from 200 to 600 pixels apart, 40 more at each step, and the
            // camera moves forward; the upper bound works out to 6 * 40 / 420 * 5, about 2.86
            // units.
            TwoFingers(new Vector2(440, 960), new Vector2(-200, 0), new Vector2(640, 960), new Vector2(200, 0), 10);
            Frames(200);
            // Once the fingers have moved 0.2 inch, each of the last six frames moves the camera's goal
            // once by their 40 pixels at 420 dpi and 5 units per inch; the camera eases towards it.
            Assert.InRange(camera.position.z - afterPan.z, 0.5f, 6 * 40f / 420f * 5f);

            var tree = Root(scene).Tree.CachedTransform;
            var rotation = tree.rotation;
            // Both fingers move 300 pixels right together, which turns the root's tree by more
            // than a degree.
            TwoFingers(new Vector2(440, 960), new Vector2(300, 0), new Vector2(640, 960), new Vector2(300, 0), 10);
            Frames(2);
            Assert.True(Quaternion.Angle(rotation, tree.rotation) > 1f);
        }

        [Fact]
        public void SwipeDownOverTheMindMapPopupClosesItAndTheMapDoesNotPan()
        {
            var scene = OpenNewMap();
            Click(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton");
            Frames(2);
            var camera = scene.Camera.transform;
            var position = camera.position;
            // A drag sideways over the popup is no swipe it closes with, and the map under it stays put.
            Input.QueueDrag(new Vector2(540, 1200), new Vector2(340, 1200), 10);
            Frames(60);
            Assert.True(scene.PopupsManager.OpennedPopup is MindMapPopup);
            // A quick swipe down over it: the finger lifts as the popup starts closing.
            Input.QueueDrag(new Vector2(540, 1200), new Vector2(540, 900), 2);
            Frames(30);
            Assert.Null(scene.PopupsManager.OpennedPopup);
            // Exact equality: neither gesture over the popup moved the camera.
            Assert.Equal(position, camera.position);
        }

        [Fact]
        public void BackButtonClosesPopupThenMenuThenMapThenQuitsRecentreAndHelp()
        {
            var scene = OpenMapFile("<node ID=\"1\" TEXT=\"A\" /><node ID=\"2\" TEXT=\"B\" DESIRED_POSITIONS=\"4;1;0\" />");
            var layout = scene.Get<MindMapLayoutManager>();
            var roots = layout.RootNodes.Select(n => layout.GetNodeCore(n.ID).CachedTransform).ToArray();
            var camera = scene.Camera.transform;
            var menuView = scene.Find<EditMindMapMenuView>();
            var focused = new System.Collections.Generic.List<int>();
            // Each recentre press records which root lies within 0.2 of the point 10 units ahead
            // of the camera, or -1 for neither. The expected array forces the presses to
            // alternate: if the second press focused root 1, the list must be 0, 1, 0. A -1 cannot
            // pass, since FindIndex never returns 2.
            for (var i = 0; i < 3; i++)
            {
                Click(menuView, "_calibrateRotationButton");
                Frames(300);
                focused.Add(Array.FindIndex(roots, r => Vector3.Distance(camera.position + camera.forward * 10f, r.position) < 0.2f));
            }
            Assert.Equal(new[] { 1 - focused[1], focused[1], 1 - focused[1] }, focused);

            // The help action opens a URL, checked as the last one recorded.
            MindMapPopupAction(scene, "help");
            Assert.Equal("https://example.com/help", Application.OpenedUrls.Last());

            Click(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton");
            Frames(2);
            // Escape over the popup closes it and leaves the edit menu current.
            Input.QueueKeyDown(KeyCode.Escape);
            Frames(30);
            Assert.Null(scene.PopupsManager.OpennedPopup);
            Assert.True(scene.MenusManager.CurrentMenu is EditMindMapMenu);
            MindMapPopupAction(scene, "backup_or_share");
            Frames(30);
            // Escape steps back one menu at a time: share to edit, then edit to the map list. Only
            // on the list does it request quit.
            Assert.True(scene.MenusManager.CurrentMenu is ShareMindMapMenu);
            Input.QueueKeyDown(KeyCode.Escape);
            Frames(30);
            Assert.True(scene.MenusManager.CurrentMenu is EditMindMapMenu);
            Input.QueueKeyDown(KeyCode.Escape);
            Frames(30);
            Assert.True(scene.MenusManager.CurrentMenu is MindMapsListMenu);
            Assert.False(EngineLoop.QuitRequested);
            Input.QueueKeyDown(KeyCode.Escape);
            Frames(3);
            Assert.True(EngineLoop.QuitRequested);
        }
    
        [Fact]
        public void FirstRunOpensANewMapAndWalksTheTutorialOnce()
        {
            // A count of 0 makes this start a first run, and motion tracking is saved as off.
            PlayerPrefs.SetInt("FirstTimeFlowTimes", 0);
            PlayerPrefs.SetInt("IsMotionTrackingEnabled", 0);
            try
            {
                var scene = StartApp();
                RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu);
                var flow = scene.Get<FirstTimeFlowManager>();
                Assert.True(flow.IsTutorialInProgress);
                // Each tutorial step advances through its own panel button, or a gesture, and the
                // next panel is active right after the click.
                var panels = Field<FirstTimeFlowPanel[]>(flow, "_panels");
                Assert.True(panels[0].gameObject.activeInHierarchy);
                Click(panels[0], "_centerButton");
                Assert.True(panels[1].gameObject.activeInHierarchy);
                Frames(2);
                Click(panels[1], "_clickOnNodeButton");
                Frames(2);
                var radial = scene.PopupsManager.OpennedPopup;
                Assert.True(radial is TutorialNodeRadialPopup);
                Click(radial.View, "_showHelpButton");
                Click(panels[1], "_continueButton");
                Assert.True(panels[2].gameObject.activeInHierarchy);
                // The tap step turned motion tracking off for a while; the user's setting, off, stays.
                Assert.False(Field<Scripts.ARCoreExtensions.ARCoreDeviceMotionTracker>(scene.Get<Scripts.Utils.ARCore.ARCoreManager>(), "_motionTracker").IsMotionTrackingEnabled);
                Frames(30);
                // The two-finger rotation moves the tutorial on to the panel with the mind map
                // popup button.
                TwoFingers(new Vector2(440, 960), new Vector2(300, 0), new Vector2(640, 960), new Vector2(300, 0), 10);
                Assert.True(panels[3].gameObject.activeInHierarchy);
                Click(panels[3], "_showMindMapPopupButton");
                Frames(2);
                Assert.True(scene.PopupsManager.OpennedPopup is MindMapPopup);
                // Opening the popup ends the tutorial and stores one completed run.
                Assert.False(flow.IsTutorialInProgress);
                Assert.Equal(1, PlayerPrefs.GetInt("FirstTimeFlowTimes"));

                // A second start, with the count at 1, stays on the map list, and the map the
                // tutorial opened left no file in MapsFolder.
                scene = StartApp();
                Frames(60);
                Assert.True(scene.MenusManager.CurrentMenu is MindMapsListMenu);
                Assert.Empty(Directory.GetFiles(MapsFolder));
            }
            finally
            {
                // Restores a count of 1 so later starts skip the tutorial, and removes the motion
                // tracking key.
                PlayerPrefs.SetInt("FirstTimeFlowTimes", 1);
                PlayerPrefs.DeleteKey("IsMotionTrackingEnabled");
            }
        }
    
        [Fact]
        public void DeviceLanguageTagsPickTheLocalizationDataOnStartAndResume()
        {
            // Copies every shipped asset into a separate folder, adds a French file with two keys,
            // and points SceneBuilder at that folder, leaving the shipped one unchanged.
            string shipped = SceneBuilder.AssetsFolder;
            string assets = Path.Combine(DataFolder, "assets-fr");
            Directory.CreateDirectory(Path.Combine(assets, "Localization"));
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, Path.Combine(assets, Path.GetRelativePath(shipped, file)), true);
            }
            File.WriteAllText(Path.Combine(assets, "Localization", "fr.json"),
                "{\"Language\":\"fr\",\"Region\":\"\",\"Keys\":[\"add\",\"delete_mind_map_confirm_message\"],\"Values\":[\"Ajouter\",\"Supprimer \\\"{0}\\\" ?\"]}");
            SceneBuilder.AssetsFolder = assets;
            try
            {
                Android.UnityPlayerActivity.Reset();
                // With fr-CA listed first, the French file is picked and add reads Ajouter.
                Android.UnityPlayerActivity.LanguageTags = "fr-CA,en-US";
                var scene = StartApp();
                scene.Get<MindMapManager>().CreateNewMap("Plan");
                var localization = scene.Get<LocalizationManager>();
                Assert.Equal("Ajouter", localization["add"]);
                var list = (MindMapsListMenu)scene.MenusManager.CurrentMenu;
                list.OnDeleteMap(list.FilesInfo.Single());
                Frames(2);
                var message = Field<TMPro.TMP_Text>(scene.Find<YesNoPopupView>(), "messageLabel");
                // The delete confirmation fills {0} with the map name Plan.
                Assert.Equal("Supprimer \"Plan\" ?", message.text);
                scene.PopupsManager.OpennedPopup.View.Close();
                Frames(30);

                var label = new GameObject("Title", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
                // A label registered as a static text item of the list menu is translated again on
                // resume.
                scene.Find<MindMapsListMenuView>().StaticTextItems.Add(new TextItem { TextKey = "add", TextComponent = label });
                // Each pause, tag change and resume picks the language again: de-DE,en-GB and
                // ja-JP give Add, and fr gives Ajouter.
                foreach (var (tags, expected) in new[] { ("de-DE,en-GB", "Add"), ("fr", "Ajouter"), ("ja-JP", "Add") })
                {
                    EngineLoop.SendApplicationPause(true);
                    Android.UnityPlayerActivity.LanguageTags = tags;
                    EngineLoop.SendApplicationPause(false);
                    Frames(1);
                    Assert.Equal(expected, label.text);
                }
            }
            finally
            {
                // Restores the shipped assets folder and the Android state even when an assertion
                // fails.
                SceneBuilder.AssetsFolder = shipped;
                Android.UnityPlayerActivity.Reset();
            }
        }
    
        [Fact]
        public void PauseSchedulesEngagementNotificationsAndTheNextStartCancelsThem()
        {
            // Clears pending notifications. A pause then schedules exactly ids 0, 1 and 2, each
            // with the same title and one of two messages.
            LocalNotification.Reset();
            StartApp();
            EngineLoop.SendApplicationPause(true);
            Assert.Equal(new[] { 0, 1, 2 }, LocalNotification.Pending.Keys.OrderBy(id => id));
            var texts = new[] { "Got a new idea? Put it on your mind map", "Your mind maps are waiting for you" };
            foreach (var notification in LocalNotification.Pending.Values)
            {
                Assert.Equal("Mind maps", notification.Title);
                Assert.Contains(notification.Message, texts);
                // Each notification fires at a local hour from 9 to 20 inclusive, computed as now
                // plus its delay. Id 2 is more than six and a half days away.
                var fireTime = DateTime.Now + notification.Delay;
                Assert.InRange(fireTime.Hour, 9, 20);
            }
            Assert.True(LocalNotification.Pending[2].Delay > TimeSpan.FromDays(6.5));

            // A new start cancels all pending notifications.
            StartApp();
            Assert.Empty(LocalNotification.Pending);
        }

        [Fact]
        public void CastWithoutDevicesAsksTheSystemThenWithADeviceConnectsCastsAndDisconnects()
        {
            Android.UnityPlayerActivity.Reset();
            var scene = OpenNewMap();
            MindMapPopupAction(scene, "mind_map_popup_cast");
            // With no device known, the cast action asks the Android side once to start a native
            // cast. Its finished callback with false opens the device-not-found popup.
            Assert.Single(Android.UnityPlayerActivity.CallsTo("StartNativeCast"));
            Android.UnityPlayer.UnitySendMessage(Scripts.Native.AndroidNativeCallbacks.GameObjectName, "OnNativeActivityFinished", "false");
            Frames(30);
            Assert.True(scene.PopupsManager.OpennedPopup is CastDeviceNotFoundPopup);
            scene.PopupsManager.OpennedPopup.View.Close();
            Frames(30);

            // Once a device is added, the same action lists it. Pressing the device shows the
            // connecting popup, and 30 frames later casting and the renderer are on and the chosen
            // device's name is kept.
            UnityEngine.Object.FindObjectOfType<Google.Cast.RemoteDisplay.CastRemoteDisplayManager>().AddDevice("tv-1", "Living room");
            var cast = scene.Get<Scripts.Cast.GoogleCastManager>();
            var renderer = scene.Get<Scripts.Cast.GoogleCastRenderer>();
            MindMapPopupAction(scene, "mind_map_popup_cast");
            Frames(30);
            Assert.True(scene.PopupsManager.OpennedPopup is CastDevicesPopup);
            var item = scene.Find<CastDevicesPopupView>().GetComponentsInChildren<CastDeviceItem>().Single();
            Click(item, "_button");
            Assert.True(scene.PopupsManager.OpennedPopup is CastConnectingPopup);
            Frames(30);
            Assert.True(cast.IsCasting);
            Assert.True(renderer.IsEnabled);
            Assert.Equal("Living room", cast.SelectedCastDeviceInfo.DeviceName);

            // While casting, the action offers to disconnect instead, and stopping turns both
            // casting and the renderer off.
            MindMapPopupAction(scene, "mind_map_popup_cast");
            Frames(30);
            Assert.True(scene.PopupsManager.OpennedPopup is CastDisconnectPopup);
            Click(scene.PopupsManager.OpennedPopup.View, "_stopCastingButton");
            Frames(30);
            Assert.False(cast.IsCasting);
            Assert.False(renderer.IsEnabled);
        }
    
        [Fact]
        public void SwitchingToARAsksThePermissionThenWithoutAROffersTheVRCanvasMotionTrackingIsSaved()
        {
            // Permissions start reset, so the camera permission is not granted.
            GoogleARCore.AndroidPermissionsManager.Reset();
            try
            {
                var scene = OpenNewMap();
                var camera = scene.Get<Scripts.ARCoreExtensions.MindMapCamera>();
                // A new map opens with the VR camera.
                Assert.True(camera.IsVR);
                MindMapPopupAction(scene, "mind_map_popup_ar_canvas");
                var popup = scene.PopupsManager.OpennedPopup;
                Assert.True(popup is AllowARPermissionsPopup);
                // Denied in the system's dialog: the popup stays. Allowed there the next time (the dialog pauses the app).
                Click(popup.View, "_allowButton");
                Frames(30);
                Assert.Contains("android.permission.CAMERA", GoogleARCore.AndroidPermissionsManager.RequestedPermissions);
                Assert.Same(popup, scene.PopupsManager.OpennedPopup);
                EngineLoop.SendApplicationPause(true);
                GoogleARCore.AndroidPermissionsManager.GrantPermission("android.permission.CAMERA");
                EngineLoop.SendApplicationPause(false);
                // The second allow press, after the grant, closes the popup and switches the
                // camera to AR.
                Click(popup.View, "_allowButton");
                Frames(30);
                Assert.Null(scene.PopupsManager.OpennedPopup);
                Assert.True(camera.IsAR);

                var error = scene.Find<ARCoreErrorMessage>();
                var vrPanel = Field<GameObject>(error, "_vrCanvasPanel");
                // Waits up to 3 seconds of real time for the error message's VR canvas panel. The
                // panel's title then reads the device-not-supported text, and its button returns
                // to VR and hides the panel.
                var clock = Stopwatch.StartNew();
                while (!vrPanel.activeSelf && clock.Elapsed.TotalSeconds < 3)
                {
                    Frames(1);
                    Thread.Sleep(20);
                }
                Assert.True(vrPanel.activeSelf);
                Assert.Equal(scene.Get<LocalizationManager>()["arcore_error_message_popup_title_device_not_supported"],
                    Field<TMPro.TMP_Text>(error, "_errorMessageTitle").text);
                Click(error, "_vrCanvasButton");
                Frames(2);
                Assert.True(camera.IsVR);
                Assert.False(vrPanel.activeSelf);

                // The motion tracking action turns tracking on, and it is still on after a new
                // start.
                MindMapPopupAction(scene, "mind_map_popup_motion_tracking");
                Assert.True(scene.Get<Scripts.Utils.ARCore.ARCoreManager>().IsMotionTrackingEnabled);
                scene = StartApp();
                Assert.True(scene.Get<Scripts.Utils.ARCore.ARCoreManager>().IsMotionTrackingEnabled);
            }
            finally
            {
                // Removes the saved camera and tracking settings and resets permissions, whatever
                // the outcome.
                PlayerPrefs.DeleteKey("IsMotionTrackingEnabled");
                PlayerPrefs.DeleteKey("IsArCameraEnabled");
                GoogleARCore.AndroidPermissionsManager.Reset();
            }
        }

        [Fact]
        public void ChosenSkyboxIsAppliedAndRemembered()
        {
            try
            {
                var scene = OpenNewMap();
                // Each tuple holds the popup callback's method name, the camera's private material
                // field for it, and the PlayerPrefs key expected to be saved as 1.
                foreach (var (choice, material, saved) in new[] { ("OnSelectCloudySkybox", "_cloudySkyboxMaterial", "IsCloudySkyboxSelected"),
                             ("OnSelectGreenSkybox", "_comsicSkyboxMaterial", "IsCosmicSkyboxSelected"), ("OnSelectStarsSkybox", "_starsSkyboxMaterial", "IsStarsSkyboxSelected") })
                {
                    Click(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton");
                    Frames(2);
                    // Buttons are matched by their callback's method name, not by their label.
                    var button = scene.Find<MindMapPopupView>().GetComponentsInChildren<SelectItemButton>()
                        .First(b => Field<SelectItemButtonData>(b, "_data").Callback.Method.Name == choice);
                    Click(button, "_button");
                    Frames(30);
                    var camera = scene.Get<Scripts.ARCoreExtensions.MindMapCamera>();
                    Assert.Same(Field<Material>(camera, material), RenderSettings.skybox);
                    Assert.Equal(CameraClearFlags.Skybox, scene.Camera.clearFlags);
                    Assert.Equal(1, PlayerPrefs.GetInt(saved));
                }
                // After a new start, the last choice, stars, is selected, and cloudy, chosen
                // first, is not.
                scene = StartApp();
                Assert.True(scene.Get<Scripts.ARCoreExtensions.MindMapCamera>().IsStarsSkyboxSelected);
                Assert.False(scene.Get<Scripts.ARCoreExtensions.MindMapCamera>().IsCloudySkyboxSelected);
            }
            finally
            {
                PlayerPrefs.DeleteKey("IsCloudySkyboxSelected");
                PlayerPrefs.DeleteKey("IsCosmicSkyboxSelected");
                PlayerPrefs.DeleteKey("IsStarsSkyboxSelected");
            }
        }
    
        [Fact]
        public void MapCreatedOpenedSharedImportedAndMenusReachAnalyticsWithTheirParameters()
        {
            // Clears recorded analytics events and Android calls.
            Firebase.Analytics.FirebaseAnalytics.Reset();
            Android.UnityPlayerActivity.Reset();
            var scene = OpenNewMap();
            var events = Firebase.Analytics.FirebaseAnalytics.LoggedEvents;
            // Creating the map logs mind_map_created, and the edit menu sets the current screen
            // name.
            Assert.Contains(events, e => e.Name == "mind_map_created");
            Assert.Equal("Edit Mind Map", Firebase.Analytics.FirebaseAnalytics.CurrentScreen);

            MindMapPopupAction(scene, "backup_or_share");
            Assert.Equal("Share Mind Map", Firebase.Analytics.FirebaseAnalytics.CurrentScreen);
            Assert.Equal("menu", Firebase.Analytics.FirebaseAnalytics.CurrentScreenClass);
            // The first share option's button logs mind_map_shared with that option's key as
            // file_format.
            Click(scene.Find<ShareMenuView>().GetComponentsInChildren<ShareOptionItem>().First(), "_shareButton");
            RunUntil(() => events.Any(e => e.Name == "mind_map_shared"));
            Assert.Equal("share_option_mindmapar", events.Last(e => e.Name == "mind_map_shared").Parameters["file_format"]);

            scene = StartApp();
            Click(scene.Find<MindMapsListMenuView>(), "_importButton");
            Frames(2);
            Click(scene.Find<ImportMenuView>(), "_importFromDeviceButton");
            // Importing from the device asks the Android side for a file and passes a target path
            // as the first argument. The test writes a map there and sends the import callback
            // itself, which logs mind_map_imported.
            var target = (string)Android.UnityPlayerActivity.CallsTo("ImportMindMap").Single().Args[0];
            File.WriteAllText(target, "<map version=\"1.0\" name=\"Trip\"><node ID=\"1\" TEXT=\"Trip\" /></map>");
            Android.UnityPlayer.UnitySendMessage(Scripts.Native.AndroidNativeCallbacks.GameObjectName, "OnImportMindMap", target);
            RunUntil(() => events.Any(e => e.Name == "mind_map_imported"));
            Assert.Equal("MindMapAR", events.Last(e => e.Name == "mind_map_imported").Parameters["file_format"]);
        }
    }
}

