/*
 * Draws a connection between two mind map nodes as a flat textured strip. RebuildArrow centres the
 * object between the nodes' attachment points and aims its local z axis from ToNode toward
 * FromNode. It rebuilds the mesh only when forced or when the length changes by more than a
 * threshold, splitting the strip into texture-length segments. FaceCamera then rolls the strip
 * about that axis toward the camera.
 */
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class ArrowView : CachedBehaviour
    {
        [SerializeField] protected float _repeatTextureEachUnits;
        [SerializeField] protected float _lineWidth;
        [SerializeField] protected float _rebuildArrowDistanceTreshold;

        [SerializeField] protected MeshFilter _meshFilter;

        public LayoutNode FromNode;
        public LayoutNode ToNode;
        protected NodeCore FromCore;
        protected NodeCore ToCore;

        [Header("uvs settings")]
        [SerializeField] protected Vector2 _singleArrowTopLeftUV;
        [SerializeField] protected Vector2 _singleArrowBottomRightUV;
        [SerializeField] protected Vector2 _repeatedArrowTopLeftUV;
        [SerializeField] protected Vector2 _repeatedArrowBottomRightUV;
        private float _arrowLength = 0;

        public void FaceCamera(Transform cameraTransform)
        {
            // The point one unit in front of the camera is moved into local space and its z is
            // dropped, leaving a direction across the arrow's axis. The acos of its dot with local
            // up gives 0–180 degrees, and 360 minus that is used on the +x side.
            Vector3 directionToTarget = CachedTransform.InverseTransformPoint(cameraTransform.position + cameraTransform.forward);
            directionToTarget.z = 0;
            float angle = Mathf.Acos(Vector3.Dot(directionToTarget.normalized, Vector3.up)) * Mathf.Rad2Deg;
            if (directionToTarget.x > 0)
                angle = 360 - angle;
            // The strip lies in the local x–z plane, so this aims its face normal, local y, at
            // that point. RebuildArrow resets the rotation on each call, so the roll does not
            // build up when both run every frame.
            CachedTransform.Rotate(Vector3.forward, angle);
        }

        public void Setup(NodeCore from, NodeCore to)
        {
            FromCore = from;
            ToCore = to;
            FromNode = from.Node;
            ToNode = to.Node;
            RebuildArrow(true);
        }

        public void Refresh() => RebuildArrow(false);

        public void Clear()
        {
            FromCore = null;
            ToCore = null;
            FromNode = null;
            ToNode = null;
        }

        protected virtual void RebuildArrow(bool isForced)
        {
            Mesh mesh = _meshFilter.sharedMesh;
            if (mesh == null)
            {
                _meshFilter.sharedMesh = new Mesh();
                mesh = _meshFilter.sharedMesh;
                isForced = true;
            }
            // Each attachment point is the core's position plus GetAttachmentPoint's offset, given
            // the unit direction from the other node toward this one.
            Vector3 toAttachment = ToCore.CachedTransform.position + ToCore.GetAttachmentPoint((ToCore.CachedTransform.position - FromCore.CachedTransform.position).normalized);
            Vector3 fromAttachment = FromCore.CachedTransform.position + FromCore.GetAttachmentPoint((FromCore.CachedTransform.position - ToCore.CachedTransform.position).normalized);
            Vector3 direction = (FromCore.CachedTransform.position - ToCore.CachedTransform.position).normalized;
            CachedTransform.position = Vector3.Lerp(fromAttachment, toAttachment, 0.5f);
            // Position and rotation are updated on every call, even when the mesh rebuild below is
            // skipped.
            CachedTransform.rotation = Quaternion.LookRotation(direction);
            float distance = Vector3.Distance(toAttachment, fromAttachment);
            float repeatTimes = distance / _repeatTextureEachUnits;
            // For example, a distance of 2.5 with 1 unit per repeat gives repeatTimes 2.5 and 3
            // segments; length equals the distance.
            int segmentsCount = Mathf.CeilToInt(repeatTimes);
            float length = _repeatTextureEachUnits * repeatTimes;
            if (!isForced && Mathf.Abs(length - _arrowLength) <= _rebuildArrowDistanceTreshold)
                return;
            _arrowLength = length;
            Vector3[] vertices = new Vector3[segmentsCount * 4];
            Vector2[] uvs = new Vector2[segmentsCount * 4];
            int[] triangles = new int[segmentsCount * 6];
            // Segments run along local z starting from minus half the length. In the example they
            // span -1.25..-0.25, -0.25..0.75 and 0.75..1.25, with the last one clamped by Min to
            // half a repeat.
            Vector3 backOffset = Vector3.back * _repeatTextureEachUnits * repeatTimes / 2f;
            for (int i = 0; i < segmentsCount; i++)
            {
                Vector3 segmentFrontOffset = backOffset + Vector3.forward * Mathf.Min(length, _repeatTextureEachUnits * i);
                Vector3 segmentBackOffset = backOffset + Vector3.forward * Mathf.Min(length, _repeatTextureEachUnits * (i + 1));
                vertices[i * 4] = segmentFrontOffset + Vector3.right * _lineWidth / 2;
                vertices[i * 4 + 1] = segmentFrontOffset - Vector3.right * _lineWidth / 2;
                vertices[i * 4 + 2] = segmentBackOffset + Vector3.right * _lineWidth / 2;
                vertices[i * 4 + 3] = segmentBackOffset - Vector3.right * _lineWidth / 2;
                // Segment 0, at the end nearest ToNode, uses the single-arrow UV rectangle; the
                // others use the repeated one.
                if (i == 0)
                {
                    uvs[0] = new Vector2(_singleArrowBottomRightUV.x, _singleArrowTopLeftUV.y);
                    uvs[1] = _singleArrowBottomRightUV;
                    uvs[2] = _singleArrowTopLeftUV;
                    uvs[3] = new Vector2(_singleArrowTopLeftUV.x, _singleArrowBottomRightUV.y);
                }
                else
                {
                    float subSegmentUvShift = Vector3.Distance(segmentFrontOffset, segmentBackOffset) / _repeatTextureEachUnits;
                    // The right UV edge is pulled in by the segment's share of a full repeat, so a
                    // half segment shows half the texture instead of a stretched copy.
                    float rightUvBorderX = Mathf.Lerp(_repeatedArrowBottomRightUV.x, _repeatedArrowTopLeftUV.x, subSegmentUvShift);
                    uvs[i * 4] = new Vector2(_repeatedArrowBottomRightUV.x, _repeatedArrowTopLeftUV.y);
                    uvs[i * 4 + 1] = _repeatedArrowBottomRightUV;
                    uvs[i * 4 + 2] = new Vector2(rightUvBorderX, _repeatedArrowTopLeftUV.y);
                    uvs[i * 4 + 3] = new Vector2(rightUvBorderX, _repeatedArrowBottomRightUV.y);
                }
            }
            for (int i = 0; i < segmentsCount; i++)
            {
                // Each quad gets two triangles, (0,1,2) and (1,3,2).
                triangles[i * 6] = i * 4;
                triangles[i * 6 + 1] = i * 4 + 1;
                triangles[i * 6 + 2] = i * 4 + 2;
                triangles[i * 6 + 3] = i * 4 + 1;
                triangles[i * 6 + 4] = i * 4 + 3;
                triangles[i * 6 + 5] = i * 4 + 2;
            }
            // Clearing first lets the vertex count shrink without the old triangle indices
            // pointing past the new vertex array.
            mesh.Clear(true);
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = triangles;
        }
    }
}
