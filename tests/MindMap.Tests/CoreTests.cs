/*
 * Drives the mind map app end to end: each test starts the app through the SceneTest helpers,
 * writes or opens a map, advances frames or queues taps and drags, then checks what the app's
 * managers and views hold. Private fields are reached by name through the Field helper, and
 * buttons are pressed through Click or their onClick events. The scene is static and shared, so
 * the assembly turns off parallel test runs, and the voice test clears the recorded Android calls
 * before it starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Scripts;
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.Input;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Native;
using Scripts.UI.Components;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    public class CoreTests : SceneTest
    {
        /// <summary>
        /// Root r has right branch a with three leaves, left branch c with one leaf, and right
        /// branch b marked FOLDED with two hidden children; tests add more top-level nodes by
        /// replacing the closing map tag.
        /// </summary>
        private const string LayoutMap =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Layout\">\n" +
            "  <node ID=\"r\" TEXT=\"Root\">\n" +
            "    <node ID=\"a\" TEXT=\"A\" POSITION=\"right\">\n" +
            "      <node ID=\"a1\" TEXT=\"A1\" /><node ID=\"a2\" TEXT=\"A2\" /><node ID=\"a3\" TEXT=\"A3\" />\n" +
            "    </node>\n" +
            "    <node ID=\"c\" TEXT=\"C\" POSITION=\"left\">\n" +
            "      <node ID=\"c1\" TEXT=\"C1\" />\n" +
            "    </node>\n" +
            "    <node ID=\"b\" TEXT=\"B\" POSITION=\"right\" FOLDED=\"True\">\n" +
            "      <node ID=\"b1\" TEXT=\"B1\" /><node ID=\"b2\" TEXT=\"B2\" />\n" +
            "    </node>\n" +
            "  </node>\n</map>";

        /// <summary>
        /// Lays out LayoutMap plus two extra roots: s at z 0.2, right over the first root, and t at
        /// z 0.5, written with a decimal comma inside the semicolon-separated list.
        /// </summary>
        [Fact]
        public void OpenedMapIsLaidOutInSplitsAFoldedBranchTakesNoRoomAndOverlappingRootsMoveApart()
        {
            var scene = StartApp();
            string path = Path.Combine(MapsFolder, "layout.mindmapar");
            File.WriteAllText(path, LayoutMap.Replace("</map>", "<node ID=\"s\" TEXT=\"Second\" DESIRED_POSITIONS=\"0;0;0.2\" />" +
                "<node ID=\"t\" TEXT=\"Third\" DESIRED_POSITIONS=\"40;0;0,5\" /></map>"));
            var layout = scene.Get<MindMapLayoutManager>();

            scene.Get<MindMapManager>().OpenMap(path);
            // The test steps frames until the layout holds a root before it reads any position.
            RunUntil(() => layout.RootNodes.Any());

            // The settings live in a private field; the right branch's spacing direction is the
            // axis along which siblings in a split are stacked.
            var settings = Field<SplitsLayoutSettings>(layout, "layoutSettings");
            Vector3 spacing = settings.GetBranchSetttings(LayoutBranchDirection.Right).nodesSpacingDirection;
            // b1 and b2 are left out because they sit under the folded b; every node that is shown
            // must have a position of its own.
            var shown = new[] { "r", "a", "a1", "a2", "a3", "b", "c", "c1" }.Select(layout.GetNode).ToList();
            Assert.Equal(shown.Count, shown.Select(n => n.LocalPosition).Distinct().Count());

            // Grandchildren: leaves of nodeSize, one split, stacked along the spacing axis.
            LayoutNode a = layout.GetNode("a"), b = layout.GetNode("b");
            // Centre-to-centre distance of neighbouring leaves: for instance, nodeSize 1 and a gap
            // of 0.25 put a2 1.25 units past a1 along the spacing axis.
            float step = settings.nodeSize + settings.distanceBetweenNodesInSplits;
            AssertClose(layout.GetNode("a1").LocalPosition + spacing * step, layout.GetNode("a2").LocalPosition);
            AssertClose(layout.GetNode("a2").LocalPosition + spacing * step, layout.GetNode("a3").LocalPosition);
            // Branches of the root: the folded one keeps nodeSize, its children have no size.
            AssertClose(Vector3.one * settings.nodeSize, b.size);
            Assert.Equal(Vector3.zero, layout.GetNode("b1").size);
            // Free space between a and b along the spacing axis is their centre distance minus
            // half their summed sizes; for instance, centres 3 apart with sizes 2 and 1 leave 3 -
            // 1.5 = 1.5. c sits in the left split, so a and b are neighbours on the right.
            float gap = Vector3.Dot(b.LocalPosition - a.LocalPosition, spacing) - Mathf.Abs(Vector3.Dot(a.size + b.size, spacing)) / 2f;
            Assert.Equal(settings.distanceBetweenNodesInSplits, gap, 3);
            // c has POSITION left, so it lies at negative x, and a lies at positive x.
            Assert.True(layout.GetNode("c").LocalPosition.x < 0 && a.LocalPosition.x > 0);
            // On screen: the nodes' cores stand at their layout positions; the folded branch's children have none.
            AssertClose(layout.GetNode("a3").LocalPosition, layout.GetNodeCore("a3").transform.localPosition);
            Assert.True(layout.GetNodeCore("b1") == null);
            // A second tree's root placed overlapping the first: the two push apart until the colliding threshold.
            Transform first = layout.GetNodeCore("r").transform, second = layout.GetNodeCore("s").transform;
            // Right after opening, s still stands at its desired 0.2 from r.
            Assert.Equal(0.2f, Vector3.Distance(first.position, second.position), 3);
            // A position written with a decimal comma reads the same.
            Assert.Equal(0.5f, layout.GetNodeCore("t").transform.position.z - first.position.z, 3);
            // Thirty frames give the push time to act: r moves to negative z, s moves beyond 0.2,
            // and they end at least 0.5 apart.
            Frames(30);
            Assert.True(first.position.z < 0f && second.position.z > 0.2f && Vector3.Distance(first.position, second.position) >= 0.5f);
        }

        /// <summary>
        /// Two roots 60 units apart on x: the markers must point at whichever root is off screen
        /// while the calibrate button moves the camera from one root to the other.
        /// </summary>
        [Fact]
        public void AnArrowAtTheScreenEdgePointsToTheTreeOffScreenAsTheButtonCentresEachRoot()
        {
            var scene = StartAppWithMaps(("two.mindmapar", "<map version=\"1.0\" name=\"Two trees\">" +
                "<node ID=\"left\" TEXT=\"Left\" /><node ID=\"right\" TEXT=\"Right\" DESIRED_POSITIONS=\"60;0;0\" /></map>"));
            OpenListedMap(scene, "Two trees");
            var editView = scene.Find<EditMindMapMenuView>();
            var pool = Field<Scripts.Utils.GameObjectPool>(scene.Find<Scripts.UI.MindMapPositionIndicator>(), "_indicatorsPool");
            // Each shown arrow's turn: 270 on the right edge, 90 on the left.
            Func<float[]> arrows = () => pool.GetComponentsInChildren<Scripts.UI.MindMapPositionMarker>(false)
                .Where(m => m.DisplayGraphics).Select(m => Mathf.Round(m.transform.rotation.eulerAngles.z)).ToArray();
            Transform camera = scene.Camera.transform;

            // The map has opened centred on the left root, the right tree off screen; each press centres the next root.
            Frames(10);
            // A single arrow at 270: the right tree is off screen to the right.
            Assert.Equal(new[] { 270f }, arrows());
            Click(editView, "_calibrateRotationButton");
            // The camera moves over several frames, so frames run until it is near x 60; the arrow
            // then points left, back at the first tree.
            RunUntil(() => camera.position.x > 59.5f);
            Frames(10);
            Assert.Equal(new[] { 90f }, arrows());

            Click(editView, "_calibrateRotationButton");
            // A second press goes back to the first root near x 0.
            RunUntil(() => camera.position.x < 0.5f);
            Frames(10);
            Assert.Equal(new[] { 270f }, arrows());
        }

        /// <summary>
        /// Adds a child to a, edits a sibling after the command has run, then undoes and redoes,
        /// showing that the stored snapshot neither shares nodes with the live tree nor picks up
        /// the later edit.
        /// </summary>
        [Fact]
        public void UndoSnapshotOfACommandIsIndependentOfLaterEdits()
        {
            var scene = StartApp();
            string path = Path.Combine(MapsFolder, "undo.mindmapar");
            File.WriteAllText(path, LayoutMap);
            var layout = scene.Get<MindMapLayoutManager>();
            scene.Get<MindMapManager>().OpenMap(path);
            RunUntil(() => layout.RootNodes.Any());
            var commander = scene.Get<MindMapCommander>();
            var child = layout.CreateLayoutNode();
            child.Text = "New";

            commander.Execute(new AddChildNodeCommand(layout.GetNode("a"), child));
            // The snapshot taken after Do holds copies: the live children stay with the live parent.
            Assert.Same(layout.GetNode("a"), layout.GetNode("a1").Parent);
            // This edit comes after the snapshot, so the Redo below must bring back the text A1.
            layout.GetNode("a1").Text = "Edited later";
            commander.Undo();
            // Undo removes the new child and leaves a's three original leaves.
            Assert.Equal(3, layout.GetNode("a").DirectChildren.Count());
            commander.Redo();

            // a is looked up anew after Redo. Sorting the texts keeps the check free of child
            // order, and A1 in place of Edited later shows that the snapshot kept the text as it
            // stood at Do.
            var a = layout.GetNode("a");
            Assert.Equal(new[] { "A1", "A2", "A3", "New" }, a.DirectChildren.Select(n => n.Text).OrderBy(t => t));
            Assert.All(a.DirectChildren, n => Assert.Same(a, n.Parent));
        }

        /// <summary>
        /// The NodeStateTest component works the manager inside its Update; one call must leave
        /// every state cleared and the pooled objects fit for reuse.
        /// </summary>
        [Fact]
        public void NodeStateTestLoopLeavesTheManagerEmptyAndReusable()
        {
            var scene = StartApp();
            var states = scene.Get<NodeStatesManager>();
            var stress = new GameObject("NodeStateTest").AddComponent<NodeStateTest>();
            stress.StatesManager = states;

            stress.Update();

            Assert.Empty(states.GetNodesInState(LayoutNodeStateType.Selected));
            Assert.False(states.IsInState("5nodeidverylong", LayoutNodeStateType.Cut));
            // The pooled dictionaries and states come back empty.
            states.SetState("fresh", LayoutNodeStateType.Cut);
            Assert.True(states.IsInState("fresh", LayoutNodeStateType.Cut));
            Assert.False(states.IsInState("fresh", LayoutNodeStateType.Selected));
            // A state set with no end time reports -1 as its EndTime, so a reused pooled state
            // carries no old end time.
            Assert.Equal(-1f, states.GetNodeState("fresh", LayoutNodeStateType.Cut).EndTime);
            Assert.Equal(new[] { "fresh" }, states.GetNodesInState(LayoutNodeStateType.Cut));
        }

        /// <summary>
        /// n gets a FindTarget ending in 0.1 s and a Selected with no end; m gets a FindTarget
        /// ending in 10 s.
        /// </summary>
        [Fact]
        public void NodeStatesExpireAtTheirEndTimeAndAreRemovedPerNodeOrPerState()
        {
            var scene = StartApp();
            var states = scene.Get<NodeStatesManager>();
            states.SetState("n", LayoutNodeStateType.FindTarget, Time.time + 0.1f);
            states.SetState("n", LayoutNodeStateType.Selected);
            states.SetState("m", LayoutNodeStateType.FindTarget, Time.time + 10f);

            // Less than 0.1 s has passed, so nothing has expired yet.
            states.RemoveExpiredStates("n");
            Assert.True(states.IsInState("n", LayoutNodeStateType.FindTarget));
            // Ten frames move Time.time past n's end but not past m's; expiry is swept one node
            // per call.
            Frames(10);
            states.RemoveExpiredStates("n");
            states.RemoveExpiredStates("m");
            Assert.False(states.IsInState("n", LayoutNodeStateType.FindTarget));
            // Selected has no end time, so the expiry sweep leaves it in place.
            Assert.True(states.IsInState("n", LayoutNodeStateType.Selected));
            Assert.Equal(new[] { "m" }, states.GetNodesInState(LayoutNodeStateType.FindTarget));

            // RemoveState drops one state from one node; RemoveStateFromAllNodes drops one state
            // from every node, m included.
            states.RemoveState("n", LayoutNodeStateType.Selected);
            states.RemoveStateFromAllNodes(LayoutNodeStateType.FindTarget);
            // A removed state reads as null.
            Assert.Null(states.GetNodeState("n", LayoutNodeStateType.Selected));
            Assert.False(states.IsInState("m", LayoutNodeStateType.FindTarget));
            Assert.Empty(states.GetNodesInState(LayoutNodeStateType.Selected));
        }

        /// <summary>
        /// Handlers with priorities -1001, -1000 and -999 get each event in that order; the first
        /// passes the event on and the second consumes it, so the third never receives it.
        /// </summary>
        [Fact]
        public void InputManagerRoutesPressAndDragByPriorityUntilConsumed()
        {
            var scene = StartApp();
            var input = scene.Get<InputManager>();
            var first = new Handler(-1001, consume: false);
            var second = new Handler(-1000, consume: true);
            var last = new Handler(-999, consume: true);
            // They are subscribed in reverse, so the order seen must come from the priorities,
            // lowest first, and not from the order of subscription.
            foreach (var handler in new[] { last, second, first })
            {
                input.SubscribeToPress(handler);
                input.SubscribeToDrag(handler);
            }

            Input.QueueTap(new Vector2(500, 900));
            Frames(3);
            Assert.Equal(new[] { "press", "unpress" }, first.Calls);
            Assert.Equal(first.Calls, second.Calls);
            Assert.Empty(last.Calls);

            first.Calls.Clear();
            second.Calls.Clear();
            // A drag from x 100 to x 600 in five steps; its end reports a total delta of 600 - 100
            // = 500 on x.
            Input.QueueDrag(new Vector2(100, 100), new Vector2(600, 100), 5);
            Frames(8);
            Assert.Equal("press", first.Calls[0]);
            Assert.Equal("drag-end 500", first.Calls.Last());
            // The check uses Contains and not a count, since Record folds repeated drag events
            // into one entry.
            Assert.Contains("drag", first.Calls);
            Assert.Equal(first.Calls, second.Calls);
            Assert.Empty(last.Calls);
        }

        /// <summary>
        /// Presses the new-map button, checks that the popup's voice button fills the popup's own
        /// input field, then answers the speech prompt as the native side would.
        /// </summary>
        [Fact]
        public void VoiceAnswerFillsTheNewMapNameField()
        {
            // The recorded Android calls are static and outlive each test, so they are cleared
            // first for the Single check below.
            Android.UnityPlayerActivity.Reset();
            var scene = StartApp();
            var listView = scene.Find<MindMapsListMenuView>();
            Field<Button>(listView, "_newMapButton").onClick.Invoke();
            Frames(2);
            var popup = scene.Find<InputPopupView>();
            Assert.True(popup.gameObject.activeInHierarchy);
            var voice = Field<VoiceInputButton>(popup, "_voiceInputButton");
            var field = Field<InputFieldWithCustomKeyboard>(voice, "_inputToFill");
            Assert.Same(Field<InputFieldWithCustomKeyboard>(popup, "_inputField"), field);

            voice.GetComponent<Button>().onClick.Invoke();
            Assert.Single(Android.UnityPlayerActivity.CallsTo("PromptSpeechInput"));
            // The native answer arrives as a message to the callback object's name, naming
            // OnVoiceInputResult and carrying the spoken text.
            Android.UnityPlayer.UnitySendMessage(AndroidNativeCallbacks.GameObjectName, "OnVoiceInputResult", "shopping list");

            // The lower-case answer lands with its first letter in upper case.
            Assert.Equal("Shopping list", field.text);
        }

        /// <summary>
        /// Test handler for both press and drag, using one priority for both kinds of event.
        /// </summary>
        private sealed class Handler : IPressInputHandler, IDragInputHandler
        {
            private readonly int _priority;
            private readonly bool _consume;
            public readonly List<string> Calls = new List<string>();

            public Handler(int priority, bool consume)
            {
                _priority = priority;
                _consume = consume;
            }

            public int PressHandlingPriority => _priority;
            public int DragHandlingPriority => _priority;

            public bool HandlePress(PressEventData eventData) => Record("press");
            public bool HandleUnpress(PressEventData eventData) => Record("unpress");
            public bool HandleDrag(DragEventData eventData) => Record("drag");
            public bool HandleDragEnded(DragEventData eventData) => Record("drag-end " + eventData.TotalDelta.x);
            public void HandleInputCanceled() => Record("cancel");

            /// <summary>
            /// Adds a call only when it differs from the last one, so a run of drag events shows as
            /// a single drag; the returned _consume decides whether later handlers still get the
            /// event.
            /// </summary>
            private bool Record(string call)
            {
                if (Calls.Count == 0 || Calls.Last() != call)
                {
                    Calls.Add(call);
                }
                return _consume;
            }
        }

        /// <summary>
        /// Layout positions are float arithmetic, so two vectors count as equal when they are less
        /// than 0.001 apart.
        /// </summary>
        private static void AssertClose(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
        }
    }
}
