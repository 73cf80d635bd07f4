/*
 * Drives the find-and-replace tab, the tag filter and the outline popup of an opened map through
 * their buttons and private fields. It checks node texts, labels, camera focus, popups and undo
 * history. Each test starts from OpenMap, which clears purchases and opens the small map in
 * MapXml, and most then reach the find menu through OpenFindMenu and ClickAction. Nodes are looked
 * up by text with Node, and outline rows with Row, Items and Rows, so every node text in the map
 * has to be unique for their Single calls. Private members are reached by name through Field, so a
 * renamed field breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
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
    public class FindFilterOutlineJobsTests : SceneTest
    {
        /// <summary>
        /// Root Pets has three children, and Birds starts folded, so its child cat bird has no
        /// label until something unfolds it. The word cat occurs three times across two nodes, and
        /// only cat cat and cat bird carry the fur tag.
        /// </summary>
        private const string MapXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Pets\">\n" +
            "  <node ID=\"1\" TEXT=\"Pets\">\n" +
            "    <node ID=\"2\" TEXT=\"cat cat\" Tags=\"fur\" />\n" +
            "    <node ID=\"3\" TEXT=\"Birds\" FOLDED=\"true\">\n" +
            "      <node ID=\"4\" TEXT=\"cat bird\" Tags=\"fur;wings\" />\n" +
            "    </node>\n" +
            "    <node ID=\"5\" TEXT=\"Fish\" Tags=\"fins\" />\n" +
            "  </node>\n</map>\n";

        [Fact]
        public void FindButtonStepsThroughMatchesAndReportsNoResults()
        {
            var scene = OpenMap();
            OpenFindMenu(scene);
            var tab = scene.Find<FindAndReplaceTabView>();
            var layout = scene.Get<MindMapLayoutManager>();
            var camera = scene.Get<Scripts.ARCoreExtensions.MindMapCamera>();
            var animations = scene.Get<MindMapCameraAnimations>();
            var colors = scene.Get<Scripts.MindMap.Data.MindMapColors>();
            // Opening mark tags for the selected match and for the other found matches. They are
            // built from the map colours, so the expected label text follows the palette.
            string selected = "<mark=#" + colors.LabelTextSelectedHighlight.ToHexString() + ">";
            string found = "<mark=#" + colors.LabelTextFindResultHighlight.ToHexString() + ">";

            Field<InputFieldWithCustomKeyboard>(tab, "_findTextInput").text = "cat";
            var cats = Node(layout, "cat cat");
            var birdCat = Node(layout, "cat bird");
            // cat bird starts hidden under the folded Birds node and has no label.
            Assert.True(birdCat.parent.IsFolded);
            Assert.False(layout.TryGetNodeLabel(birdCat, out _));

            // Each Find press moves the selection one match on: first and second cat of cat cat,
            // then cat bird, then back to the first, so the search wraps around. The selected
            // match gets the selected mark, and the other match in the same label gets the
            // found-result mark.
            var expected = new[]
            {
                Tuple.Create(cats, selected + "cat</mark> " + found + "cat</mark>"),
                Tuple.Create(cats, found + "cat</mark> " + selected + "cat</mark>"),
                Tuple.Create(birdCat, selected + "cat</mark> bird"),
                Tuple.Create(cats, selected + "cat</mark> " + found + "cat</mark>")
            };
            foreach (var step in expected)
            {
                Field<Button>(tab, "_findButton").onClick.Invoke();
                // The third step passes only if reaching cat bird unfolded Birds and gave the node
                // a label.
                Assert.True(layout.TryGetNodeLabel(step.Item1, out NodeLabel label));
                Assert.Equal(step.Item2, Field<TMPro.TMP_Text>(label, "_label").text);
                // Waits for the camera animation, with a limit of 1200, then requires the view
                // centre to lie within 0.02 of the selected node.
                RunUntil(() => !animations.IsPlaying, 1200);
                Vector3 nodePosition = layout.GetNodeCore(step.Item1.ID).CachedTransform.position;
                Assert.True(Vector3.Distance(camera.WorldViewCenter, nodePosition) < 0.02f, camera.WorldViewCenter + " vs " + nodePosition);
            }
            // While matches exist, no popup opens.
            Assert.Null(scene.PopupsManager.OpennedPopup);

            Field<InputFieldWithCustomKeyboard>(tab, "_findTextInput").text = "zebra";
            Field<Button>(tab, "_findButton").onClick.Invoke();
            // With no match, a message popup opens and names the searched text.
            var message = Assert.IsType<MessagePopup>(scene.PopupsManager.OpennedPopup);
            Assert.Contains("zebra", message.MessageText);
        }

        [Fact]
        public void ReplaceAndReplaceAllChangeTextsUndoably()
        {
            var scene = OpenMap();
            OpenFindMenu(scene);
            var tab = scene.Find<FindAndReplaceTabView>();
            var layout = scene.Get<MindMapLayoutManager>();
            var commander = scene.Get<MindMapCommander>();
            Field<InputFieldWithCustomKeyboard>(tab, "_findTextInput").text = "cat";
            Field<InputFieldWithCustomKeyboard>(tab, "_replaceTextInput").text = "dog";
            var cats = Node(layout, "cat cat");
            var birdCat = Node(layout, "cat bird");

            // The first click only selects the first match; each later one replaces the selected match.
            var texts = new[] { "cat cat|cat bird", "dog cat|cat bird", "dog dog|cat bird", "dog dog|dog bird" };
            foreach (string expected in texts)
            {
                Field<Button>(tab, "_replaceButton").onClick.Invoke();
                Assert.Equal(expected, cats.Text + "|" + birdCat.Text);
            }
            // Three replacements open no popup. The fourth press finds no cat, opens a message and
            // leaves the label at dog dog.
            Assert.Null(scene.PopupsManager.OpennedPopup);
            Field<Button>(tab, "_replaceButton").onClick.Invoke();
            var nothingFound = Assert.IsType<MessagePopup>(scene.PopupsManager.OpennedPopup);
            Assert.True(layout.TryGetNodeLabel(cats, out NodeLabel label));
            Assert.Equal("dog dog", Field<TMPro.TMP_Text>(label, "_label").text);
            scene.PopupsManager.RequestClose(nothingFound);
            RunUntil(() => scene.PopupsManager.OpennedPopup == null);

            // Each single Replace is its own undo step: one Undo reverts only cat bird, and two
            // more restore both nodes.
            commander.Undo();
            Assert.Equal("dog dog|cat bird", cats.Text + "|" + birdCat.Text);
            commander.Undo();
            commander.Undo();
            Assert.Equal("cat cat|cat bird", cats.Text + "|" + birdCat.Text);

            // Replace selects and replaces the first match, Replace All the rest; a Replace after it finds nothing.
            Field<InputFieldWithCustomKeyboard>(tab, "_replaceTextInput").text = "lynx";
            Field<Button>(tab, "_replaceButton").onClick.Invoke();
            Field<Button>(tab, "_replaceButton").onClick.Invoke();
            // Replace All changes both remaining matches, in two nodes, as one undo step: the
            // single Undo below reverts both together, and Redo reapplies them.
            Field<Button>(tab, "_replaceAllButton").onClick.Invoke();
            Assert.Equal("lynx lynx|lynx bird", cats.Text + "|" + birdCat.Text);
            // The label fetched earlier for cat cat shows the new text without being looked up
            // again.
            Assert.Equal("lynx lynx", Field<TMPro.TMP_Text>(label, "_label").text);
            Assert.Null(scene.PopupsManager.OpennedPopup);
            Field<Button>(tab, "_replaceButton").onClick.Invoke();
            Assert.IsType<MessagePopup>(scene.PopupsManager.OpennedPopup);
            commander.Undo();
            Assert.Equal("lynx cat|cat bird", cats.Text + "|" + birdCat.Text);
            commander.Redo();
            Assert.Equal("lynx lynx|lynx bird", cats.Text + "|" + birdCat.Text);

            // An edit takes away the selected third match: Replace starts again from the first.
            Field<InputFieldWithCustomKeyboard>(tab, "_findTextInput").text = "lynx";
            Field<InputFieldWithCustomKeyboard>(tab, "_replaceTextInput").text = "cat";
            // Three Find presses select the third lynx, the one in birdCat's text.
            for (var i = 0; i < 3; i++)
            {
                Field<Button>(tab, "_findButton").onClick.Invoke();
            }
            // The command rewrites birdCat's text, so the selected match no longer exists.
            commander.Execute(new ReplaceInNodeTextCommand(birdCat.ID, "lynx bird", "bird"));
            // The first Replace changes no text and only selects the first match again; the second
            // Replace replaces it.
            Field<Button>(tab, "_replaceButton").onClick.Invoke();
            Assert.Equal("lynx lynx|bird", cats.Text + "|" + birdCat.Text);
            Field<Button>(tab, "_replaceButton").onClick.Invoke();
            Assert.Equal("cat lynx|bird", cats.Text + "|" + birdCat.Text);
        }

        [Fact]
        public void TagFilterGreysOutUntaggedNodesAfterPurchaseAndClearFilterRestoresThem()
        {
            var scene = OpenMap();
            OpenFindMenu(scene);
            var menuView = scene.Find<FindMenuView>();
            var tabView = scene.Find<Scripts.UI.Tabs.FilterByTagsTabView>();
            var layout = scene.Get<MindMapLayoutManager>();
            var states = scene.Get<Scripts.MindMap.Data.NodeStatesManager>();
            var filteredOut = Field<Material>(scene.Get<NodesManager>(), "_filteredOutMaterial");
            // Before any purchase, the tags tab button shows the premium indicator.
            Assert.True(Field<GameObject>(menuView, "_tagsTabPremiumFeatureIndicator").activeSelf);

            // Unpaid, the tab button opens the premium packs popup, and the animator gets no
            // OpenTagsTab trigger.
            Field<Button>(menuView, "_tagsTabButton").onClick.Invoke();
            var packs = Assert.IsType<SinglePremiumPackPopup>(scene.PopupsManager.OpennedPopup);
            Assert.False(Field<Animator>(menuView, "_animator").IsTriggerSet("OpenTagsTab"));
            scene.PopupsManager.RequestClose(packs);
            RunUntil(() => scene.PopupsManager.OpennedPopup == null);

            // After the purchase and one frame, the same press opens the tab without a popup.
            Android.BillingManager.MakePurchase("premium_features");
            Frames(1);
            Field<Button>(menuView, "_tagsTabButton").onClick.Invoke();
            Assert.Null(scene.PopupsManager.OpennedPopup);
            Assert.True(Field<Animator>(menuView, "_animator").IsTriggerSet("OpenTagsTab"));
            var confirm = Field<Button>(tabView, "_confirmButton");
            // Confirm stays disabled while no tag is selected.
            Assert.False(confirm.interactable);
            // A typed tag name selects the tag as a press on it does.
            var newTag = Field<InputFieldWithCustomKeyboard>(tabView, "_newTagInputField");
            newTag.Select();
            newTag.text = "fur";
            // Deselecting the field ends the edit; one frame later, confirm is enabled.
            EventSystem.current.SetSelectedGameObject(null);
            Frames(1);
            Assert.True(confirm.interactable);
            var furItem = Field<System.Collections.Generic.Dictionary<string, TagItem>>(tabView, "_tagItems")["fur"];
            // Pressing the fur item toggles it: off disables confirm, and on enables it again.
            Field<Button>(furItem, "_button").onClick.Invoke();
            Assert.False(confirm.interactable);
            Field<Button>(furItem, "_button").onClick.Invoke();
            Assert.True(confirm.interactable);
            confirm.onClick.Invoke();
            // Confirming returns to the edit menu, and the test waits two more frames before
            // checking nodes.
            RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu);
            Frames(2);

            // Pets, Birds and Fish lack the fur tag, so they are filtered out in both node state
            // and material, while cat cat is neither. cat bird is not checked here.
            foreach (string text in new[] { "Pets", "Birds", "Fish", "cat cat" })
            {
                Assert.Equal(text != "cat cat", states.IsInState(Node(layout, text).ID, Scripts.MindMap.Data.LayoutNodeStateType.FilteredOut));
                Assert.Equal(text != "cat cat", NodeMaterial(layout, text) == filteredOut);
            }
            // The clear button is shown while the filter is active. Pressing it hides the button
            // and gives the three nodes a material other than the filtered-out one.
            var clear = Field<Button>(scene.Get<ClearFilteredOutNodesButton>(), "_button");
            Assert.True(clear.gameObject.activeInHierarchy);
            clear.onClick.Invoke();
            Frames(2);
            Assert.False(clear.gameObject.activeSelf);
            foreach (string text in new[] { "Pets", "Birds", "Fish" })
            {
                Assert.NotEqual(filteredOut, NodeMaterial(layout, text));
            }
        }

        /// <summary>
        /// Returns the shared material of the view for the node with this text, asserting that the
        /// visuals manager has a view for it. Callers compare the result by reference with the
        /// filtered-out material.
        /// </summary>
        private static Material NodeMaterial(MindMapLayoutManager layout, string text)
        {
            Assert.True(Field<MindMapVisualsManager>(layout, "_visualsManager").TryGetNodeVisualElement(Node(layout, text).ID, out NodeView view));
            return view.nodeRenderer.sharedMaterial;
        }

        [Fact]
        public void OutlineListsSearchesEditsAndReordersNodes()
        {
            var scene = OpenMap();
            var layout = scene.Get<MindMapLayoutManager>();
            // Opens the outline popup from the menu title button.
            Field<Button>(scene.Get<MindMapMenuTitle>(), "_openEditOutlinePopupButton").onClick.Invoke();
            Assert.IsType<OutlineEditPopup>(scene.PopupsManager.OpennedPopup);
            var view = scene.Find<OutlineEditPopupView>();
            // The root's children are listed branch by branch: right (cat cat, Fish), then left (Birds).
            Assert.Equal(new[] { "Pets 0", "cat cat 1", "Fish 1", "Birds 1", "cat bird 2" }, Rows(view));

            // The search ignores case: bird matches both Birds and cat bird, shown as 1/2 with the
            // first in row order highlighted. The next button moves to 2/2 and highlights cat bird
            // alone.
            Field<InputFieldWithCustomKeyboard>(view, "_searchInputField").text = "bird";
            Field<Button>(view, "_searchByText").onClick.Invoke();
            Assert.Equal("1/2", Field<TMPro.TextMeshProUGUI>(view, "_searchResultsNumber").text);
            Assert.Equal(new[] { "Birds" }, HighlightedRows(view));
            Field<Button>(view, "_nextSearchResult").onClick.Invoke();
            Assert.Equal("2/2", Field<TMPro.TextMeshProUGUI>(view, "_searchResultsNumber").text);
            Assert.Equal(new[] { "cat bird" }, HighlightedRows(view));
            // A search with no match shows 0/0 and highlights nothing.
            Field<InputFieldWithCustomKeyboard>(view, "_searchInputField").text = "zebra";
            Field<Button>(view, "_searchByText").onClick.Invoke();
            Assert.Equal("0/0", Field<TMPro.TextMeshProUGUI>(view, "_searchResultsNumber").text);
            Assert.Empty(HighlightedRows(view));
            // The search is cancelled before the edit and drop steps.
            Field<Button>(view, "_cancelSearch").onClick.Invoke();

            // The Fish row's edit button opens the node edit popup over the outline. Confirming
            // renames the node, and once the outline is back it lists Salmon in Fish's place at
            // the same depth.
            Field<Button>(Row(view, "Fish"), "_editNodeButton").onClick.Invoke();
            var edit = scene.Find<EditNodePopupView>();
            Assert.Same(edit, scene.PopupsManager.OpennedPopup.View);
            Field<InputFieldWithCustomKeyboard>(edit, "_nodeTextInputField").text = "Salmon";
            Field<Button>(edit, "_confirmButton").onClick.Invoke();
            RunUntil(() => scene.PopupsManager.OpennedPopup is OutlineEditPopup && view.gameObject.activeSelf);
            Assert.Equal(new[] { "Pets 0", "cat cat 1", "Salmon 1", "Birds 1", "cat bird 2" }, Rows(view));

            // Unpaid, a drop opens the premium packs popup and moves nothing.
            Drop(view, "Salmon", "cat cat", 0.25f);
            var packs = Assert.IsType<SinglePremiumPackPopup>(scene.PopupsManager.OpennedPopup);
            Assert.Same(Node(layout, "Pets"), Node(layout, "Salmon").parent);
            scene.PopupsManager.RequestClose(packs);
            RunUntil(() => scene.PopupsManager.OpennedPopup is OutlineEditPopup && view.gameObject.activeSelf);

            // The purchase lifts the premium requirement for the next drop.
            Android.BillingManager.MakePurchase("premium_features");
            Frames(1);
            // On a row's lower part the dragged node becomes its first child.
            Drop(view, "Salmon", "cat cat", 0.25f);
            Assert.Same(Node(layout, "cat cat"), Node(layout, "Salmon").parent);
            // Salmon now sits under cat cat at depth 2, its row directly after cat cat.
            Assert.Equal(new[] { "Pets 0", "cat cat 1", "Salmon 2", "Birds 1", "cat bird 2" }, Rows(view));
            // On its upper part the dragged node becomes a root in the place of the row's tree.
            Drop(view, "cat bird", "Pets", 0.75f);
            Assert.True(Node(layout, "cat bird").IsRoot);
            Assert.Equal(new[] { "cat bird", "Pets" }, layout.RootNodes.Select(root => root.Text));
            // cat bird is listed first at depth 0, and Birds has no child row left.
            Assert.Equal(new[] { "cat bird 0", "Pets 0", "cat cat 1", "Salmon 2", "Birds 1" }, Rows(view));
        }

        /// <summary>Drags a row by its drag handle and lets go over another row at a height (0 bottom, 1 top).</summary>
        private static void Drop(OutlineEditPopupView view, string dragged, string target, float height)
        {
            // All three drag events go to the dragged row's drag trigger; the begin event sits at
            // the middle of that row.
            var trigger = Row(view, dragged).DragTrigger.gameObject;
            var start = new PointerEventData(EventSystem.current) { position = Centre(Row(view, dragged), 0.5f) };
            ExecuteEvents.Execute(trigger, start, ExecuteEvents.beginDragHandler);
            // The drag and end events carry the same point over the target row, so the drop lands
            // where the last drag event was.
            var over = new PointerEventData(EventSystem.current) { position = Centre(Row(view, target), height) };
            ExecuteEvents.Execute(trigger, over, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(trigger, over, ExecuteEvents.endDragHandler);
            // One frame passes before the caller reads the map and rows.
            Frames(1);
        }

        /// <summary>
        /// Returns a point halfway across the row, at a height between its bottom edge (0) and top
        /// edge (1). GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in
        /// that order, so corners 0 and 2 give the horizontal middle and corners 0 and 1 the
        /// vertical range; a height of 0.25 lands a quarter of the way up.
        /// </summary>
        private static Vector2 Centre(OutlineNodeItem row, float height)
        {
            var corners = new Vector3[4];
            row.RectTransform.GetWorldCorners(corners);
            return new Vector2((corners[0].x + corners[2].x) / 2f, Mathf.Lerp(corners[0].y, corners[1].y, height));
        }

        /// <summary>
        /// Finds the listed row showing this text; Single throws when no row or several rows show
        /// it.
        /// </summary>
        private static OutlineNodeItem Row(OutlineEditPopupView view, string text)
        {
            return Items(view).Single(item => Field<TMPro.TextMeshProUGUI>(item, "_nodeText").text == text);
        }

        /// <summary>
        /// Texts of the listed rows whose private highlight flag is set, in row order.
        /// </summary>
        private static string[] HighlightedRows(OutlineEditPopupView view)
        {
            return Items(view).Where(item => Field<bool>(item, "_isHighlighted")).Select(item => Field<TMPro.TextMeshProUGUI>(item, "_nodeText").text).ToArray();
        }

        /// <summary>
        /// Reads the optimized layout's private item list and casts every item to OutlineNodeItem,
        /// so Cast throws on any other type. Only items with an anchored x below 5000 count as
        /// listed, and they are ordered by LayoutIndex, not by list order.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<OutlineNodeItem> Items(OutlineEditPopupView view)
        {
            var layout = Field<Scripts.UI.Components.OptimizedLayout.OptimizedLayout>(view, "_optimizedLayout");
            var items = Field<System.Collections.Generic.List<Scripts.UI.Components.OptimizedLayout.IOptimizedLayoutItem>>(layout, "_items");
            return items.Cast<OutlineNodeItem>().Where(item => item.RectTransform.anchoredPosition.x < 5000f).OrderBy(item => item.LayoutIndex);
        }

        /// <summary>
        /// Each listed row as its text and depth text joined by a space, for example Salmon 2.
        /// </summary>
        private static string[] Rows(OutlineEditPopupView view)
        {
            return Items(view).Select(item => Field<TMPro.TextMeshProUGUI>(item, "_nodeText").text + " " + Field<TMPro.TextMeshProUGUI>(item, "_depthText").text).ToArray();
        }

        /// <summary>
        /// Resets billing so each test starts without the purchase, then starts the app with MapXml
        /// saved as Pets.mindmapar and opens it from the map list.
        /// </summary>
        private static BuiltScene OpenMap()
        {
            Android.BillingManager.Reset();
            var scene = StartAppWithMaps(("Pets.mindmapar", MapXml));
            OpenListedMap(scene, "Pets");
            return scene;
        }

        /// <summary>
        /// Opens the mind map popup, presses its find action, and waits until the find menu is
        /// current and the popup has closed.
        /// </summary>
        private static void OpenFindMenu(BuiltScene scene)
        {
            Field<Button>(scene.Get<MindMapMenuTitle>(), "_mindMapPopupButton").onClick.Invoke();
            ClickAction(scene, "find_node_menu_find_button");
            RunUntil(() => scene.MenusManager.CurrentMenu is FindMenu && scene.PopupsManager.OpennedPopup == null);
        }

        /// <summary>
        /// Presses the mind map popup button whose shown action name equals the localized text for
        /// actionKey. Only active objects are searched, and exactly one button has to match.
        /// </summary>
        private static void ClickAction(BuiltScene scene, string actionKey)
        {
            string name = scene.Get<LocalizationManager>()[actionKey];
            var button = UnityEngine.Object.FindObjectsOfType<MindMapPopupButton>(false)
                .Single(b => Field<TMPro.TextMeshProUGUI>(b, "_actionName").text == name);
            Field<Button>(button, "_button").onClick.Invoke();
        }

        /// <summary>
        /// Finds the node with this text by enumerating each root. Single requires the text to
        /// occur exactly once in the whole map.
        /// </summary>
        private static LayoutNode Node(MindMapLayoutManager layout, string text)
        {
            return layout.RootNodes.SelectMany(root => root).Single(node => node.Text == text);
        }
    }
}
