/*
 * Holds one node's physical presence in the map. It eases the node's transform toward its layout
 * position every physics step and steers around nodes it overlaps. Overlaps are found through
 * trigger callbacks and kept in _collidingNodes. A collider that gets disabled tells this core
 * through OnDisabledAction, so stale entries are removed. Visual elements attach to a core, which
 * combines their attachment points. Setup must run before physics callbacks, because they all read
 * Node.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeCore : CachedBehaviour, IMapLayoutElement
    {
        [SerializeField]
        private float _minMovementSpeed;
        [SerializeField]
        private float _maxMovementSpeed;
        [SerializeField]
        private float _speedByDistanceFactor;
        [SerializeField]
        private float _sqrCollidingDistanceTreshold;
        [SerializeField]
        private float _sqrMinCollidingDistance;
        [HideInInspector]
        public NodeCore Parent;
        [HideInInspector]
        public TreeView Tree;

        /// <summary>
        /// Overlapping cores this node steers away from, keyed by node id so repeated trigger
        /// entries don't duplicate.
        /// </summary>
        private readonly Dictionary<string, NodeCore> _collidingNodes = new Dictionary<string, NodeCore>();
        private readonly HashSet<NodeVisualElement> _attachedElements = new HashSet<NodeVisualElement>();

        public LayoutNode Node { get; set; }
        public event Action<NodeCore> OnDisabledAction;
        public bool IsRoot => Node.IsRoot;
        public float Priority { get; set; }

        public void Setup(LayoutNode node, NodeCore parent, TreeView tree)
        {
            Tree = tree;
            Parent = parent;
            Node = node;
            // Deeper nodes get a larger Priority. OnTriggerEnter uses it to decide which side of a
            // collision yields.
            Priority = node.Depth;
            UpdatePosition();
            // The root is drawn at twice the scale of other nodes.
            CachedTransform.localScale = Vector3.one * (IsRoot ? 2 : 1);
        }

        public void UpdatePosition()
        {
            // set default position
            if (!Node.RealLocalPosition.HasValue) {
                Node.RealLocalPosition = Node.LocalLayoutPosition;
            }

            CachedTransform.localPosition = IsRoot ? Vector3.zero : Node.RealLocalPosition.Value;
        }

        public Vector3 ToLocalSpace(Vector3 worldPoint)
        {
            // The root is placed at the tree origin and its point is passed through unchanged;
            // other points are converted into the parent's space.
            return IsRoot ? worldPoint : CachedTransform.parent.InverseTransformPoint(worldPoint);
        }

        public Vector3 ToWorldSpace(Vector3 localPoint)
        {
            return CachedTransform.parent.TransformPoint(localPoint);
        }

        public Vector3 GetAttachmentPoint(Vector3 inDir)
        {
            var point = new Vector3();
            // For each axis, keeps the component with the largest magnitude across all attached
            // elements, then scales by this core's scale. For example, (1,0,0) and (−2,0.5,0) give
            // (−2,0.5,0), which becomes (−4,1,0) on the root at scale 2. With no elements the
            // result is zero.
            foreach (NodeVisualElement element in _attachedElements) {
                Vector3 ePoint = element.GetAttachmentPoint(inDir);
                if (Mathf.Abs(ePoint.x) > Mathf.Abs(point.x)) {
                    point.x = ePoint.x;
                }

                if (Mathf.Abs(ePoint.y) > Mathf.Abs(point.y)) {
                    point.y = ePoint.y;
                }

                if (Mathf.Abs(ePoint.z) > Mathf.Abs(point.z)) {
                    point.z = ePoint.z;
                }
            }

            return point.MultiplyAxis(CachedTransform.localScale);
        }

        public void Attach(NodeVisualElement element)
        {
            _attachedElements.Add(element);
        }

        public void Dettach(NodeVisualElement element)
        {
            _attachedElements.Remove(element);
        }

        /// <summary>
        /// Resets the core for reuse. Node becomes null, so Setup must run again before the next
        /// physics step.
        /// </summary>
        public void Clear()
        {
            Node = null;
            _collidingNodes.Clear();
            OnDisabledAction = null;
            _attachedElements.Clear();
        }

        protected void OnDisable()
        {
            // Tells the cores that recorded this one as a collider to forget it.
            OnDisabledAction?.Invoke(this);
        }

        private void FixedUpdate()
        {
            Vector3 targetPosition = IsRoot ? Vector3.zero : Node.LocalLayoutPosition;
            Vector3 targetDir = targetPosition - CachedTransform.localPosition;
            Vector3 targetDirNorm = targetDir.normalized;
            // Speed grows with distance but stays within the limits. With distance 3, factor 2,
            // min 1 and max 5: 6 is clamped to 5.
            float speed = Mathf.Clamp(targetDir.magnitude * _speedByDistanceFactor, _minMovementSpeed, _maxMovementSpeed);
            if (_collidingNodes.Count == 0) {
                // Within 0.1 units of the target, movement stops and no position is written back.
                if (targetDir.sqrMagnitude < 0.01f) {
                    return;
                }

                CachedTransform.localPosition += targetDir.normalized * speed * Time.fixedDeltaTime;
            }
            else {
                var avoidance = Vector3.zero;
                foreach (NodeCore collider in _collidingNodes.Values) {
                    // The collider's world position is converted into tree space so it is compared
                    // in the same space as this node's local position.
                    Vector3 separationDir = CachedTransform.localPosition - Tree.CachedTransform.InverseTransformPoint(collider.CachedTransform.position);

                    // Exactly coincident nodes get a random push, so they can separate instead of
                    // having no direction.
                    if (separationDir.sqrMagnitude < 0.0001f) {
                        separationDir = UnityEngine.Random.insideUnitSphere;
                    }

                    bool tooClose = separationDir.sqrMagnitude < _sqrMinCollidingDistance;
                    bool collisionOnTargetPos = Vector3.Distance(Node.LocalLayoutPosition, collider.Node.LocalLayoutPosition) <=
                            _sqrMinCollidingDistance;
                    float dotOrigTargetDir = Vector3.Dot(separationDir.normalized, targetDirNorm);
                    bool targetOrigTog = dotOrigTargetDir >= -0.5f;

                    // Each collider adds one unit vector: toward the target, away from the
                    // collider, or nothing. The sum is normalized, so the node moves at one speed
                    // whatever the number of colliders. A sum of zero leaves it in place.
                    if (!collisionOnTargetPos && tooClose) {
                        avoidance += targetDir.normalized;
                    }
                    else if (targetOrigTog || separationDir.sqrMagnitude < _sqrCollidingDistanceTreshold) {
                        avoidance += separationDir.normalized;
                    }
                }

                CachedTransform.localPosition += avoidance.normalized * speed * Time.fixedDeltaTime;
            }

            // The simulated position is stored on the layout node, which UpdatePosition reuses.
            Node.RealLocalPosition = CachedTransform.localPosition;
        }

        private void OnTriggerEnter(Collider other)
        {
            var core = other.GetComponent<NodeCore>();
            if (core == null) {
                return;
            }

            // Two roots always register each other. Otherwise, nodes with the same root and depth
            // and no custom position ignore each other.
            bool areDifferentRoots = Node.IsRoot && core.IsRoot;
            bool areOnDifferentBranches =
                    core.Node.RootNodeId != Node.RootNodeId || core.Node.Depth != Node.Depth || core.Node.HasCustomPosition || Node.HasCustomPosition;

            // A core is ignored when its Priority is higher than this node's. With depths 3 and 1,
            // the depth-3 node records the depth-1 node and steers away, while the depth-1 node
            // skips it.
            if (!areDifferentRoots && (!areOnDifferentBranches || core.Priority > Priority)) {
                return;
            }

            _collidingNodes[core.Node.ID] = core;
            core.OnDisabledAction += OnCollidedCoreDisabled;
        }

        private void OnTriggerExit(Collider other)
        {
            var core = other.GetComponent<NodeCore>();
            // Remove fails for cores that were never recorded, so only recorded cores are
            // unsubscribed.
            if (core == null || !_collidingNodes.Remove(core.Node.ID)) {
                return;
            }

            core.OnDisabledAction -= OnCollidedCoreDisabled;
        }

        private void OnCollidedCoreDisabled(NodeCore nodeCore)
        {
            nodeCore.OnDisabledAction -= OnCollidedCoreDisabled;
            _collidingNodes.Remove(nodeCore.Node.ID);
        }
    }
}
