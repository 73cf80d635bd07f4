using System;
using System.IO;
using System.Linq;
using Player;
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.Localization;
using Scripts.MindMap.Layout;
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
    /// <summary>Text fields: the action panel's copy, cut and paste.</summary>
    public class TextFieldJobsTests : SceneTest
    {
        [Fact]
        public void ActionPanelCopiesCutsAndPastesTheSelection()
        {
            var scene = OpenMap();
            NodeMenu(scene, "2", "node_radial_popup_edit");
            var edit = Shown<EditNodePopupView>(scene);
            var field = (InputFieldWithCustomKeyboard)Field(edit, "_nodeTextInputField");
            var panel = scene.Get<InputActionPanel>();
            var actions = (RectTransform)Field(panel, "_actionPanel");
            GUIUtility.systemCopyBuffer = string.Empty;

            // The user taps the field and selects "world": the panel shows over the selection.
            Tap(field.gameObject);
            field.text = "Hello world";
            field.caretPosition = 11;
            field.selectionAnchorPosition = 6;
            Frames(2);
            Assert.True(actions.gameObject.activeInHierarchy);

            // Tapping a button of the panel keeps the field focused and its selection.
            Tap(Field(panel, "_copyButton"));
            Assert.Equal("world", GUIUtility.systemCopyBuffer);
            Assert.Equal("Hello world", field.text);
            Assert.True(field.isFocused);

            field.caretPosition = 0;
            field.selectionAnchorPosition = 5;
            Frames(2);
            Tap(Field(panel, "_cutButton"));
            Assert.Equal("Hello", GUIUtility.systemCopyBuffer);
            Assert.Equal(" world", field.text);

            // Without a selection the panel hides; a long press on the field shows it again to paste at the caret.
            field.caretPosition = 6;
            Frames(2);
            Assert.False(actions.gameObject.activeInHierarchy);
            Press(field.gameObject, 70);
            Assert.True(actions.gameObject.activeInHierarchy);
            Tap(Field(panel, "_pasteButton"));
            Assert.Equal(" worldHello", field.text);
            Assert.True(field.isFocused);
        }

        // ---- helpers ----

        /// <summary>Starts the app with one map and opens it from the maps list.</summary>
        private static BuiltScene OpenMap()
        {
            UserSaveDataManager.UseSimplifiedNodeRadialMenu = false;
            var scene = StartAppWithMaps(("plan.mindmapar", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Plan\">" +
                "<node ID=\"1\" TEXT=\"Root\"><node ID=\"2\" TEXT=\"A\" /></node></map>"));
            OpenListedMap(scene, "Plan");
            Frames(60);
            return scene;
        }

        /// <summary>Taps the node through the input queue where the camera shows it (NodeUnpressHandler opens the node menu),
        /// then the node menu's button named by key.</summary>
        private static void NodeMenu(BuiltScene scene, string nodeId, string key)
        {
            var node = scene.Get<MindMapLayoutManager>().GetNodeCore(nodeId);
            UnityEngine.Input.QueueTap(scene.Camera.WorldToScreenPoint(node.CachedTransform.position));
            var view = Shown<DynamicRadialPopupView>(scene);
            var name = scene.Get<LocalizationManager>()[key];
            Tap(view.GetComponentsInChildren<RadialButton>().First(b => b.tooltipText.text == name).button);
            Frames(30);
        }

        private static T Shown<T>(BuiltScene scene) where T : Component
        {
            var view = scene.Find<T>();
            RunUntil(() => view.gameObject.activeInHierarchy, 300);
            Frames(30);
            return view;
        }

        /// <summary>A finger's tap on the control as the event system delivers it: down (selects it), up and click a few frames later.</summary>
        private static void Tap(object control)
        {
            Press(control is GameObject gameObject ? gameObject : ((Component)control).gameObject, 3);
        }

        private static void Press(GameObject target, int frames)
        {
            var eventData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerDownHandler);
            Frames(frames);
            ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler);
            Frames(1);
        }
    }
}
