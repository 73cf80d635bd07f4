/*
 * Tests that drive the app through its own UI to check node editing. Each test opens a fixed
 * four-node map and acts through the node radial menu, the action menu or the mind map popup. It
 * then checks the live layout (model nodes through GetNode, scene views through GetNodeCore) and
 * the map file as saved on pause. Most tests finish by running undo then redo and checking each
 * state. Premium-only actions are first tried unpaid to show the pack popup, then retried after
 * Buy and Close. Nearly every helper waits a number of frames after acting, so later checks see
 * the updated scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Player;
using Scripts.Localization;
using Scripts.MindMap.Layout;
using Scripts.UI.Components;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.UI.Tabs;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    /// <summary>Editing nodes through the node menu, its popups and menus, with undo and redo from the mind map popup.</summary>
    public class NodeEditingJobsTests : SceneTest
    {
        /// <summary>
        /// Root (ID 1) has children A (2) and B (4), and A has child A1 (3). Tag x is on both A1
        /// and B, and y only on B, so deleting x touches two nodes. Tests find live nodes by these
        /// IDs and saved elements by their TEXT.
        /// </summary>
        private const string MapXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Plan\">\n" +
            "  <node ID=\"1\" TEXT=\"Root\">\n    <node ID=\"2\" TEXT=\"A\">\n      <node ID=\"3\" TEXT=\"A1\" Tags=\"x\" />\n    </node>\n" +
            "    <node ID=\"4\" TEXT=\"B\" Tags=\"x;y\" />\n  </node>\n</map>";

        [Fact]
        public void AddChildFromTheNodeMenu()
        {
            var scene = OpenMap();
            // NodeMenu taps node 2 and presses the new-node button, which opens the edit popup.
            NodeMenu(scene, "2", "node_radial_popup_new_node");
            var edit = Shown<EditNodePopupView>(scene);
            Type(edit, "_nodeTextInputField", "C");
            Type(edit, "_nodeMemoInputField", "note");
            Click(edit, "_confirmButton");
            // Thirty frames pass after confirming before anything is read back.
            Frames(30);

            // The new child's ID is not fixed by the test, so it is found by its text under node
            // 2. A non-null GetNodeCore means a view object for it exists in the scene.
            var child = Layout(scene).GetNode("2").DirectChildren.Single(c => c.Text == "C");
            Assert.NotNull(Layout(scene).GetNodeCore(child.ID));
            // SavedNode forces a save first, so the memo and the parent link are checked in the
            // file rather than only in memory.
            Assert.Equal("note", (string)SavedNode("C").Attribute("MEMO"));
            Assert.Equal("A", (string)SavedNode("C").Parent.Attribute("TEXT"));

            // After undo node 2 has no child C. After redo the child is looked up again rather
            // than reusing the earlier reference, and its view must exist.
            UndoRedo(scene, () => Assert.Null(Layout(scene).GetNode("2").DirectChildren.FirstOrDefault(c => c.Text == "C")),
                () => Assert.NotNull(Layout(scene).GetNodeCore(Layout(scene).GetNode("2").DirectChildren.Single(c => c.Text == "C").ID)));
        }

        [Fact]
        public void NewRootFromTheMindMapPopupNeedsMultipleRoots()
        {
            var scene = OpenMap();
            MainMenu(scene, "mind_map_popup_new_root");
            // Unpaid, the new-root action only shows the premium pack popup and leaves the single
            // root in place.
            Assert.True(Shown<SinglePremiumPackPopupView>(scene).gameObject.activeInHierarchy);
            Assert.Single(Layout(scene).RootNodes);

            // Buy grants the pack, and Close dismisses the premium popup with the back key before
            // the action is retried.
            Buy();
            Close(scene);
            MainMenu(scene, "mind_map_popup_new_root");
            var edit = Shown<EditNodePopupView>(scene);
            Type(edit, "_nodeTextInputField", "Second");
            Click(edit, "_confirmButton");
            Frames(30);

            // The new root follows the original one in RootNodes.
            Assert.Equal(new[] { "Root", "Second" }, Layout(scene).RootNodes.Select(r => r.Text).ToArray());
            // A root's saved parent is the map element, which carries a name but no TEXT
            // attribute.
            Assert.Null(SavedNode("Second").Parent.Attribute("TEXT"));
            UndoRedo(scene, () => Assert.Single(Layout(scene).RootNodes), () => Assert.Equal(2, Layout(scene).RootNodes.Count()));
        }

        [Fact]
        public void EditTextMemoAndTags()
        {
            var scene = OpenMap();
            NodeMenu(scene, "2", "node_radial_popup_edit");
            var edit = Shown<EditNodePopupView>(scene);
            Type(edit, "_nodeTextInputField", "A\nnew");
            Type(edit, "_nodeMemoInputField", "memo");
            Click(edit, "_openTagsTabButton");
            // The tags tab is read from the popup's private field. The same object is reused later
            // when node 3 is edited.
            var tags = (TagsTabView)Field(edit, "_tagsTabView");
            Type(tags, "_newTagInputField", "z");
            // Node A starts with no tags and ends with y and z. So typing z into the new-tag field
            // and pressing the existing tag y's button each add a tag.
            Click(TagItem(tags, "y"), "_button");
            Click(edit, "_confirmButton");
            Frames(30);

            var node = Layout(scene).GetNode("2");
            Assert.Equal("A new", node.Text);
            Assert.Equal("memo", node.Memo);
            Assert.Equal(new[] { "y", "z" }, node.Tags.OrderBy(t => t).ToArray());
            Assert.Equal("memo", (string)SavedNode("A new").Attribute("MEMO"));
            // Undo brings the text back to A; redo brings the two tags back.
            UndoRedo(scene, () => Assert.Equal("A", Layout(scene).GetNode("2").Text), () => Assert.Equal(2, Layout(scene).GetNode("2").Tags.Count));

            // Deleting a tag from the tags tab takes it off every node.
            NodeMenu(scene, "3", "node_radial_popup_edit");
            // The edit popup and tags tab captured above are used again; NodeMenu has already
            // opened the edit popup for node 3.
            Click(edit, "_openTagsTabButton");
            Click(TagItem(tags, "x"), "_crossButton");
            // Deleting a tag asks for confirmation first.
            Click(Shown<YesNoPopupView>(scene), "yesButton");
            Frames(30);
            Assert.DoesNotContain("x", Layout(scene).GetNode("3").Tags);
            // B had x and y, so only y is left.
            Assert.Equal(new[] { "y" }, Layout(scene).GetNode("4").Tags.ToArray());
            // The saved Tags attribute now holds just y. B's original x;y shows the file keeps
            // several tags in one attribute.
            Assert.Equal("y", (string)SavedNode("B").Attribute("Tags"));
            // Undo puts x back on B as well as A1; redo removes it from A1 again.
            UndoRedo(scene, () => Assert.Contains("x", Layout(scene).GetNode("4").Tags), () => Assert.DoesNotContain("x", Layout(scene).GetNode("3").Tags));
        }

        [Fact]
        public void DeleteNodeWithItsChildren()
        {
            var scene = OpenMap();
            // Deleting asks for confirmation before the node goes.
            NodeMenu(scene, "2", "node_radial_popup_delete");
            Click(Shown<YesNoPopupView>(scene), "yesButton");
            Frames(30);

            Assert.Equal(new[] { "B" }, Layout(scene).GetNode("1").DirectChildren.Select(c => c.Text).ToArray());
            // A1's view is gone as well, so deleting A removes its subtree.
            Assert.Null(Layout(scene).GetNodeCore("3"));
            Assert.Null(SavedNode("A1"));
            // Undo restores the grandchild's view, and redo removes it again.
            UndoRedo(scene, () => Assert.NotNull(Layout(scene).GetNodeCore("3")), () => Assert.Null(Layout(scene).GetNodeCore("3")));
        }

        [Fact]
        public void FoldAndUnfold()
        {
            var scene = OpenMap();
            NodeMenu(scene, "2", "node_radial_popup_fold");
            Frames(30);
            // Folding keeps A in the model (GetNode still works) but removes the views of its
            // descendants.
            Assert.True(Layout(scene).GetNode("2").IsFolded);
            Assert.Null(Layout(scene).GetNodeCore("3"));
            // The saved FOLDED value is lower-cased before comparing, so either casing passes.
            Assert.Equal("true", ((string)SavedNode("A").Attribute("FOLDED")).ToLowerInvariant());
            UndoRedo(scene, () => Assert.NotNull(Layout(scene).GetNodeCore("3")), () => Assert.Null(Layout(scene).GetNodeCore("3")));

            // Redo left A folded, so this unfold starts from the folded state.
            NodeMenu(scene, "2", "node_radial_popup_unfold");
            Frames(30);
            Assert.False(Layout(scene).GetNode("2").IsFolded);
            Assert.NotNull(Layout(scene).GetNodeCore("3"));

            // Folding a root hides its whole tree.
            NodeMenu(scene, "1", "node_radial_popup_fold");
            // No extra wait is needed here, because NodeMenu itself waits thirty frames after the
            // press.
            Assert.True(Layout(scene).GetNode("1").IsFolded);
            Assert.Null(Layout(scene).GetNodeCore("2"));
            Assert.Null(Layout(scene).GetNodeCore("4"));
            NodeMenu(scene, "1", "node_radial_popup_unfold");
            // A1 shows again when the root unfolds because A was unfolded just before.
            Assert.NotNull(Layout(scene).GetNodeCore("3"));
            Assert.NotNull(Layout(scene).GetNodeCore("4"));
        }

        [Fact]
        public void CopyCutAndPaste()
        {
            var scene = OpenMap();
            // B is copied, then pasted under A.
            NodeMenu(scene, "4", "node_radial_popup_copy");
            NodeMenu(scene, "2", "node_radial_popup_paste");
            var copy = Layout(scene).GetNode("2").DirectChildren.Single(c => c.Text == "B");
            // The pasted copy gets a new ID rather than B's own.
            Assert.NotEqual("4", copy.ID);
            Assert.NotNull(Layout(scene).GetNodeCore(copy.ID));
            Assert.Equal("A", (string)SavedNode("A1").Parent.Attribute("TEXT"));
            // The file now holds two elements with text B: the original and the copy.
            Assert.Equal(2, XDocument.Load(MapFile).Descendants("node").Count(n => (string)n.Attribute("TEXT") == "B"));
            // Undo leaves A with only A1; redo gives it two children again.
            UndoRedo(scene, () => Assert.Single(Layout(scene).GetNode("2").DirectChildren),
                () => Assert.Equal(2, Layout(scene).GetNode("2").DirectChildren.Count()));

            // Cut then paste moves A1 under B, keeping ID 3.
            NodeMenu(scene, "3", "node_radial_popup_cut");
            NodeMenu(scene, "4", "node_radial_popup_paste");
            Assert.Equal("4", Layout(scene).GetNode("3").Parent.ID);
            Assert.Equal("B", (string)SavedNode("A1").Parent.Attribute("TEXT"));
            UndoRedo(scene, () => Assert.Equal("2", Layout(scene).GetNode("3").Parent.ID), () => Assert.Equal("4", Layout(scene).GetNode("3").Parent.ID));

            // A node marked cut that an undo removes leaves copying working.
            var before = Layout(scene).GetNode("2").DirectChildren.Select(c => c.ID).ToList();
            NodeMenu(scene, "4", "node_radial_popup_copy");
            NodeMenu(scene, "2", "node_radial_popup_paste");
            NodeMenu(scene, Layout(scene).GetNode("2").DirectChildren.Single(c => !before.Contains(c.ID)).ID, "node_radial_popup_cut");
            // Undoing the paste removes the copy that was just marked as cut.
            MainMenu(scene, "mind_map_popup_undo");
            NodeMenu(scene, "3", "node_radial_popup_copy");
            NodeMenu(scene, "2", "node_radial_popup_paste");
            // Pasting a copy of A1 (now under B) adds exactly one A1 under A.
            Assert.Single(Layout(scene).GetNode("2").DirectChildren, c => c.Text == "A1");

            NodeMenu(scene, "2", "node_radial_popup_copy");
            // Copy then paste-as-root adds a new root node holding a copy of A.
            MainMenu(scene, "mind_map_popup_paste_root");
            var root = Layout(scene).RootNodes.Last();
            Assert.Equal("A", root.Text);
            Assert.NotNull(Layout(scene).GetNodeCore(root.ID));
            // Any saved element leads to the whole document. The map's top-level node elements are
            // Root, then the pasted A.
            Assert.Equal(new[] { "Root", "A" }, SavedNode("A").Document.Root.Elements("node").Select(n => (string)n.Attribute("TEXT")).ToArray());
            UndoRedo(scene, () => Assert.Single(Layout(scene).RootNodes), () => Assert.Equal(2, Layout(scene).RootNodes.Count()));
        }

        [Fact]
        public void JumpLinkNeedsJumpToNodeThenJumpsAndUnlinks()
        {
            var scene = OpenMap();
            // Unpaid, the jump-link action shows the premium popup and creates no link.
            NodeMenu(scene, "3", "node_radial_popup_jump_link");
            Shown<SinglePremiumPackPopupView>(scene);
            Assert.False(Layout(scene).GetNode("3").HasLinkToNode);

            Buy();
            Close(scene);
            NodeMenu(scene, "3", "node_radial_popup_jump_link");
            var linkMenu = Shown<LinkNodesMenuView>(scene);
            // With the link menu open, tapping node 2 picks it as the target.
            TapOnScreen(scene, "2");
            Click(linkMenu, "_linkNodeButton");
            Frames(30);
            // The node's Link holds the target's ID, and the file stores it as LINK.
            Assert.Equal("2", Layout(scene).GetNode("3").Link);
            Assert.Equal("2", (string)SavedNode("A1").Attribute("LINK"));
            UndoRedo(scene, () => Assert.False(Layout(scene).GetNode("3").HasLinkToNode), () => Assert.True(Layout(scene).GetNode("3").HasLinkToNode));

            // The jump button of the node's action menu brings the camera in front of the target.
            var camera = scene.Get<SceneComponents>().mindMapCamera.transform;
            Click(ActionMenu("3"), "_linkToNodeButton");
            var target = Layout(scene).GetNodeCore("2").transform.position;
            // The camera must settle seven units back from the target along its own forward axis.
            // For a target at (0,0,10) and forward (0,0,1), it ends near (0,0,3).
            RunUntil(() => Vector3.Distance(camera.position, target - camera.forward * 7f) < 0.05f);

            NodeMenu(scene, "3", "node_radial_popup_remove_jump_link");
            // Removing the link asks for confirmation.
            Click(Shown<YesNoPopupView>(scene), "yesButton");
            Frames(30);
            Assert.False(Layout(scene).GetNode("3").HasLinkToNode);
            Assert.Null(SavedNode("A1").Attribute("LINK"));
            UndoRedo(scene, () => Assert.True(Layout(scene).GetNode("3").HasLinkToNode), () => Assert.False(Layout(scene).GetNode("3").HasLinkToNode));
        }

        [Fact]
        public void ArrowsAddDeleteAndRemoveAll()
        {
            var scene = OpenMap();
            NodeMenu(scene, "2", "node_radial_popup_edit_arrows");
            var arrows = Shown<EditArrowsMenuView>(scene);
            // Each tool is a wrapper component whose own button sits in its _button field.
            Click((Component)Field(arrows, "_unidirectionalArrowToolButton"), "_button");
            // With the one-way tool, tapping node 3 adds an arrow from A to 3; the two-way tool
            // then adds one to the root.
            TapOnScreen(scene, "3");
            Click((Component)Field(arrows, "_bidirectionalArrowToolButton"), "_button");
            TapOnScreen(scene, "1");
            var node = Layout(scene).GetNode("2");
            // Each arrow becomes "destination:bidirectional", sorted so the order of creation does
            // not matter.
            Assert.Equal(new[] { "1:True", "3:False" }, node.ArrowLinks.Select(a => a.Destination + ":" + a.IsBidirectional).OrderBy(a => a).ToArray());
            // Arrows are stored on their source node; the destination only lists them in
            // ArrowTargets.
            Assert.Equal("2", Layout(scene).GetNode("1").ArrowTargets.Single().Source);
            // In the file, each arrow is an arrowlink child element of its source node.
            Assert.Equal(2, SavedNode("A").Elements("arrowlink").Count());
            // The arrows menu is closed before the mind map popup is used for undo.
            Close(scene);
            UndoRedo(scene, () => Assert.Empty(Layout(scene).GetNode("1").ArrowTargets), () => Assert.Single(Layout(scene).GetNode("1").ArrowTargets));
            // The arrows menu object found earlier is reused after reopening.
            NodeMenu(scene, "2", "node_radial_popup_edit_arrows");

            // Deleting the arrow to the root, from the root's side.
            Click((Component)Field(arrows, "_deleteToolButton"), "_button");
            TapOnScreen(scene, "1");
            // Only the arrow to A1 remains on A.
            Assert.Equal("3", Layout(scene).GetNode("2").ArrowLinks.Single().Destination);
            Assert.Empty(Layout(scene).GetNode("1").ArrowTargets);

            // The remove-all button is pressed with the select tool active.
            Click((Component)Field(arrows, "_selectNodeToolButton"), "_button");
            Click(arrows, "_removeAllArrowsButton");
            Click(Shown<YesNoPopupView>(scene), "yesButton");
            Frames(30);
            Assert.Empty(Layout(scene).GetNode("2").ArrowLinks);
            Assert.Empty(Layout(scene).GetNode("3").ArrowTargets);
            Assert.Empty(SavedNode("A").Elements("arrowlink"));

            Close(scene);
            // Undo brings back the one arrow remove-all took, the one to A1; redo clears it again.
            UndoRedo(scene, () => Assert.Single(Layout(scene).GetNode("2").ArrowLinks), () => Assert.Empty(Layout(scene).GetNode("2").ArrowLinks));
        }

        [Fact]
        public void ActionMenuShowsTheMemoAndUnfolds()
        {
            // The replacement matches only A's exact TEXT value, not A1's. It makes A folded and
            // gives it the memo "remember".
            var scene = OpenMap(MapXml.Replace("TEXT=\"A\"", "TEXT=\"A\" FOLDED=\"True\" MEMO=\"remember\""));
            // A is folded on load, so A1 has no view.
            Assert.Null(Layout(scene).GetNodeCore("3"));
            Click(ActionMenu("2"), "_memoButton");
            var description = Shown<DescriptionPopupView>(scene);
            Assert.Equal("remember", ((TMP_Text)Field(description, "_messageLabel")).text);
            Close(scene);

            Click(ActionMenu("2"), "_unfoldNodeButton");
            Frames(30);
            Assert.False(Layout(scene).GetNode("2").IsFolded);
            Assert.NotNull(Layout(scene).GetNodeCore("3"));
            // Unfolding saves FOLDED as False rather than dropping the attribute.
            Assert.Equal("False", (string)SavedNode("A").Attribute("FOLDED"));
        }

        [Fact]
        public void NodeColourPreviewAffectChildrenAndConfirm()
        {
            var scene = OpenMap();
            NodeMenu(scene, "2", "node_radial_popup_custom_node_color");
            Shown<SinglePremiumPackPopupView>(scene);
            Buy();
            Close(scene);

            NodeMenu(scene, "2", "node_radial_popup_custom_node_color");
            var menu = Shown<SelectNodeCustomColorMenuView>(scene);
            // The last colour item in the menu is used, and its Id is compared afterwards.
            var colour = menu.GetComponentsInChildren<ColorItem>().Last();
            var id = colour.ColorData.Id;
            Click(colour, "_selectButton");
            // Selecting a colour previews it at once on A only. -1 means A1 has no custom colour.
            Assert.Equal(id, Layout(scene).GetNode("2").CustomColorId);
            Assert.Equal(-1, Layout(scene).GetNode("3").CustomColorId);
            ((Toggle)Field(menu, "_shouldAffectChildren")).isOn = true;
            // Turning the toggle on extends the preview to A's child.
            Assert.Equal(id, Layout(scene).GetNode("3").CustomColorId);

            // Leaving without confirming puts the colours back.
            Close(scene);
            Assert.Equal(-1, Layout(scene).GetNode("2").CustomColorId);
            Assert.Equal(-1, Layout(scene).GetNode("3").CustomColorId);

            NodeMenu(scene, "2", "node_radial_popup_custom_node_color");
            // The same colour is found again by Id in the reopened menu.
            Click(menu.GetComponentsInChildren<ColorItem>().Single(c => c.ColorData.Id == id), "_selectButton");
            Click(menu, "_confirmButton");
            Frames(30);
            // After confirming, A1 also has the colour, although only A's colour was picked after
            // reopening.
            Assert.Equal(id, Layout(scene).GetNode("3").CustomColorId);
            // The file stores the colour Id as a decimal string on both A and A1.
            Assert.Equal(id.ToString(), (string)SavedNode("A").Attribute("CUSTOM_COLOR"));
            Assert.Equal(id.ToString(), (string)SavedNode("A1").Attribute("CUSTOM_COLOR"));
            UndoRedo(scene, () => Assert.Equal(-1, Layout(scene).GetNode("3").CustomColorId), () => Assert.Equal(id, Layout(scene).GetNode("3").CustomColorId));
        }

        [Fact]
        public void MoveNodeToACustomPosition()
        {
            var scene = OpenMap();
            NodeMenu(scene, "4", "node_radial_popup_node_move");
            Shown<SinglePremiumPackPopupView>(scene);
            Buy();
            Close(scene);

            var core = Layout(scene).GetNodeCore("4");
            var start = core.transform.position;
            NodeMenu(scene, "4", "node_radial_popup_node_move");
            var menu = Shown<StickToCameraMenuView>(scene);
            // The node follows the device: the camera moves one unit up.
            scene.Get<SceneComponents>().mindMapCamera.transform.position += Vector3.up;
            // The test waits until the node has risen more than half the camera's one-unit move.
            RunUntil(() => core.transform.position.y > start.y + 0.5f);
            // Dropping fixes the node where it now is.
            Click(menu, "_dropButton");
            Frames(30);

            Assert.True(Layout(scene).GetNode("4").HasCustomPosition);
            Assert.Equal("True", (string)SavedNode("B").Attribute("HAS_CUSTOM_POSITION"));
            UndoRedo(scene, () => Assert.False(Layout(scene).GetNode("4").HasCustomPosition), () => Assert.True(Layout(scene).GetNode("4").HasCustomPosition));
        }

        [Fact]
        public void WebLinksAddEditRemove()
        {
            var scene = OpenMap();
            NodeMenu(scene, "4", "node_radial_popup_hyperlinks");
            var links = Shown<EditHyperlinksPopupView>(scene);
            // The first link needs no purchase.
            AddWebLink(scene, links, "example.org/a");
            // A second link needs MultipleLinks.
            Click(links, "_addHyperlinkButton");
            // Closing the premium popup returns to the still-open hyperlinks popup.
            Shown<SinglePremiumPackPopupView>(scene);
            Close(scene);
            Shown<EditHyperlinksPopupView>(scene);
            Click(links, "_confirmButton");
            Frames(30);
            Assert.Equal(new[] { "https://example.org/a" }, Layout(scene).GetNode("4").Hyperlinks);
            // Links are saved as indexed attributes, starting at hyperlinks_0.
            Assert.Equal("https://example.org/a", (string)SavedNode("B").Attribute("hyperlinks_0"));
            UndoRedo(scene, () => Assert.Empty(Layout(scene).GetNode("4").Hyperlinks), () => Assert.Single(Layout(scene).GetNode("4").Hyperlinks));

            Buy();
            NodeMenu(scene, "4", "node_radial_popup_hyperlinks");
            // With the pack bought, the node now holds a and b.
            AddWebLink(scene, links, "example.org/b");
            // Items are taken from the popup's private array: index 0 is a and index 1 is b.
            var items = (WebLinkItem[])Field(links, "_webLinkItems");
            Click(items[0], "EditButton");
            var edit = Shown<AddWebLinkPopupView>(scene);
            // Editing uses the change label where adding used add.
            Visit(scene, edit, "example.org/c", "change");
            Click(edit, "_actionButton");
            Shown<EditHyperlinksPopupView>(scene);
            Click(items[1], "RemoveButton");
            Click(links, "_confirmButton");
            Frames(30);
            Assert.Equal(new[] { "https://example.org/c" }, Layout(scene).GetNode("4").Hyperlinks);
            Assert.Equal("https://example.org/c", (string)SavedNode("B").Attribute("hyperlinks_0"));
            // Removing b leaves no second indexed attribute in the file.
            Assert.Null(SavedNode("B").Attribute("hyperlinks_1"));
            // Undo returns to a alone, so the adds, edit and removal confirmed together undo as
            // one step.
            UndoRedo(scene, () => Assert.Equal(new[] { "https://example.org/a" }, Layout(scene).GetNode("4").Hyperlinks),
                () => Assert.Equal(new[] { "https://example.org/c" }, Layout(scene).GetNode("4").Hyperlinks));
        }

        [Fact]
        public void SwitchBetweenFullAndSimplifiedNodeMenuIsSaved()
        {
            var scene = OpenMap();
            // Choosing the simplified menu switches to the predefined popup at once and sets the
            // saved flag.
            NodeMenu(scene, "2", "node_radial_popup_simplify_menu");
            var simple = Shown<PredefinedRadialPopup>(scene);
            Assert.True(UserSaveDataManager.UseSimplifiedNodeRadialMenu);
            Close(scene);

            // The next tap opens the simplified menu; its fold button works.
            TapOnScreen(scene, "2");
            Shown<PredefinedRadialPopup>(scene);
            // The fold button is found by its localized tooltip, just as NodeMenu finds its
            // buttons.
            var fold = simple.GetComponentsInChildren<RadialButton>().First(b => b.tooltipText.text == scene.Get<LocalizationManager>()["node_radial_popup_fold"]);
            fold.button.OnPointerClick(new PointerEventData(EventSystem.current));
            Frames(30);
            Assert.True(Layout(scene).GetNode("2").IsFolded);

            TapOnScreen(scene, "2");
            Shown<PredefinedRadialPopup>(scene);
            // The more-features button switches back to the full menu and clears the flag.
            var more = simple.GetComponentsInChildren<RadialButton>().First(b => b.tooltipText.text == scene.Get<LocalizationManager>()["node_radial_popup_more_features"]);
            more.button.OnPointerClick(new PointerEventData(EventSystem.current));
            Shown<DynamicRadialPopupView>(scene);
            Assert.False(UserSaveDataManager.UseSimplifiedNodeRadialMenu);
        }

        // ---- helpers ----

        private static string MapFile => Path.Combine(MapsFolder, "plan.mindmapar");

        private static MindMapLayoutManager Layout(BuiltScene scene) => scene.Get<MindMapLayoutManager>();

        /// <summary>Starts the app with one map (unpaid, full node menu) and opens it from the maps list.</summary>
        private static BuiltScene OpenMap(string xml = MapXml)
        {
            // Billing is reset so each test starts without the premium pack.
            Android.BillingManager.Reset();
            // The menu preference is static and one test changes it, so it is reset before every
            // start.
            UserSaveDataManager.UseSimplifiedNodeRadialMenu = false;
            var scene = StartAppWithMaps((Path.GetFileName(MapFile), xml));
            // Plan is the map's name attribute, which the maps list shows.
            OpenListedMap(scene, "Plan");
            Frames(60);
            return scene;
        }

        /// <summary>Taps the node through the input queue (NodeUnpressHandler opens the node menu), then presses the menu's
        /// button named by key.</summary>
        private static void NodeMenu(BuiltScene scene, string nodeId, string key)
        {
            TapOnScreen(scene, nodeId);
            var view = Shown<DynamicRadialPopupView>(scene);
            // Key is a localization key; buttons are matched by their translated tooltip text.
            var name = scene.Get<LocalizationManager>()[key];
            var button = view.GetComponentsInChildren<RadialButton>().First(b => b.tooltipText.text == name);
            // The click is sent straight to the button. First throws if no button carries that
            // text.
            button.button.OnPointerClick(new PointerEventData(EventSystem.current));
            Frames(30);
        }

        /// <summary>A tap through the input queue on the node where the camera shows it. A node the camera has left off screen
        /// is first brought into view as the user would: a drag pans the map (which follows the finger) towards the centre.</summary>
        private static void TapOnScreen(BuiltScene scene, string nodeId)
        {
            Transform node = Layout(scene).GetNodeCore(nodeId).CachedTransform;
            Func<Vector2> point = () => scene.Camera.WorldToScreenPoint(node.position);
            var centre = new Vector2(Screen.width, Screen.height) / 2f;
            // A point outside the screen rectangle means the node must be panned into view first.
            if (!new Rect(0f, 0f, Screen.width, Screen.height).Contains(point()))
            {
                // The drag's displacement is exactly centre minus the node's point. With centre
                // (500,400) and the node at (1300,400), it runs from (900,400) to (100,400), a
                // move of -800.
                UnityEngine.Input.QueueDrag((point() + centre) / 2f, centre + (centre - point()) / 2f, 10);
                // The pan counts as done once the node is within a quarter of the screen width
                // from the centre.
                RunUntil(() => Vector2.Distance(point(), centre) < Screen.width / 4f, 1500);
            }
            // The tap goes to the node's screen point, recomputed after any pan.
            UnityEngine.Input.QueueTap(point());
            Frames(2);
        }

        /// <summary>Opens the mind map popup from the menu title and presses the button named by key.</summary>
        private static void MainMenu(BuiltScene scene, string key)
        {
            Click(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton");
            var view = Shown<MindMapPopupView>(scene);
            var name = scene.Get<LocalizationManager>()[key];
            // The popup's items are matched by the translated text of their action-name label.
            var item = view.GetComponentsInChildren<MindMapPopupButton>().First(b => ((TMP_Text)Field(b, "_actionName")).text == name);
            ((Button)Field(item, "_button")).OnPointerClick(new PointerEventData(EventSystem.current));
            Frames(30);
        }

        /// <summary>
        /// Undo then redo run through the mind map popup, each followed by its check. The test then
        /// carries on from the redone state.
        /// </summary>
        private static void UndoRedo(BuiltScene scene, Action afterUndo, Action afterRedo)
        {
            MainMenu(scene, "mind_map_popup_undo");
            afterUndo();
            MainMenu(scene, "mind_map_popup_redo");
            afterRedo();
        }

        /// <summary>The player buys the premium pack (the test's own purchase through the store stand-in).</summary>
        private static void Buy()
        {
            // Buying is a purchase of the premium_features product.
            Android.BillingManager.MakePurchase("premium_features");
            Frames(2);
        }

        /// <summary>Closes the popup on top with the device's back key.</summary>
        private static void Close(BuiltScene scene)
        {
            // Escape acts as the device's back key.
            UnityEngine.Input.QueueKeyDown(KeyCode.Escape);
            Frames(30);
        }

        /// <summary>The map saved as the app saves it when the device pauses it; the node element with that text.</summary>
        private static XElement SavedNode(string text)
        {
            // Pausing and resuming the app makes it write the map to disk.
            EngineLoop.SendApplicationPause(true);
            EngineLoop.SendApplicationPause(false);
            UserSaveDataManager.OpenedMindMapFilePath = null;
            // This returns null if no node has that text, and the first in document order if
            // several do.
            return XDocument.Load(MapFile).Descendants("node").FirstOrDefault(n => (string)n.Attribute("TEXT") == text);
        }

        /// <summary>
        /// Shown waits up to 300 for the view to become active, then 30 more frames.
        /// </summary>
        private static T Shown<T>(BuiltScene scene) where T : Component
        {
            var view = scene.Find<T>();
            RunUntil(() => view.gameObject.activeInHierarchy, 300);
            Frames(30);
            return view;
        }

        /// <summary>The user selects the field, types and leaves it.</summary>
        private static void Type(Component owner, string field, string text)
        {
            // Text is set directly rather than keyed in, so a line break in the test string
            // arrives unchanged.
            var input = (TMP_InputField)Field(owner, field);
            input.Select();
            input.text = text;
            EventSystem.current.SetSelectedGameObject(null);
            Frames(1);
        }

        /// <summary>Adds a web link through the link editor opened from the hyperlinks popup.</summary>
        private static void AddWebLink(BuiltScene scene, EditHyperlinksPopupView links, string url)
        {
            Click(links, "_addHyperlinkButton");
            var add = Shown<AddWebLinkPopupView>(scene);
            Visit(scene, add, url, "add");
            Click(add, "_actionButton");
            Shown<EditHyperlinksPopupView>(scene);
        }

        /// <summary>A typed URL is first offered for a visit; once visited, the button keeps the link.</summary>
        private static void Visit(BuiltScene scene, AddWebLinkPopupView view, string url, string keepKey)
        {
            Type(view, "_inputField", url);
            var label = (TextMeshProUGUI)Field(view, "_actionButtonText");
            var localization = scene.Get<LocalizationManager>();
            // Before any visit, the action button reads "visit".
            Assert.Equal(localization["visit"], label.text);
            Click(view, "_actionButton");
            // After the visit, the same button shows the keep label, and the caller's next click
            // keeps the link.
            Assert.Equal(localization[keepKey], label.text);
        }

        /// <summary>The action menu shown by the node.</summary>
        private static NodeActionMenu ActionMenu(string nodeId)
        {
            // Only active menus are searched; Single fails unless exactly one shows that node.
            return UnityEngine.Object.FindObjectsOfType<NodeActionMenu>(false).Single(m => m.NodeCore != null && m.NodeCore.Node.ID == nodeId);
        }

        private static TagItem TagItem(TagsTabView tags, string name)
        {
            // The tag must appear exactly once in the tab.
            return tags.GetComponentsInChildren<TagItem>().Single(t => t.TagData.Name == name);
        }

        private static void Click(Component owner, string field)
        {
            // It calls the base class click, then waits one frame so the click's effects show
            // before the next step.
            SceneTest.Click((object)owner, field);
            Frames(1);
        }
    }
}
