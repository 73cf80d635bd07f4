/*
 * Keeps a mesh collider shaped like the camera's view volume locked to the camera and counts, per
 * root node id, how many map layout elements are inside it. Trigger enter and exit events move
 * each tree's count. Visible and invisible events fire when a count leaves or returns to zero.
 * Start builds an eight-vertex box once, and LateUpdate refits its corners whenever the screen
 * size changes. Reboot empties the counts and runs a coroutine that collapses the volume for one
 * physics step and then restores it, so elements are counted again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Scripts.ARCoreExtensions;
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
	[RequireComponent(typeof(MeshCollider))]
	public class MindMapNavigationHelper : CachedBehaviour
	{
		/// <summary>
		/// Distances used by Restart, so the volume briefly spans only 0.01 to 0.05 units in front
		/// of the camera.
		/// </summary>
		private const float NearClipPlaneRestartValue = 0.01f;
		private const float FarClipPlaneRestartValue = 0.05f;

		private MindMapCamera   _mindMapCamera;
		private Mesh            _cameraMesh;
		private MeshCollider    _collider;
		/// <summary>
		/// Screen size the mesh was last fitted to. Both fields start at 0, so the first LateUpdate
		/// always refits the mesh.
		/// </summary>
		private int             _screenWidth;
		private int             _screenHeight;
		
		/// <summary>
		/// Keyed by root node id. An entry exists only while its count of elements inside the
		/// volume is above zero.
		/// </summary>
		public Dictionary<string, VisibleTreeData> VisibleTrees = new Dictionary<string, VisibleTreeData>();

		public event Action<VisibleTreeData> OnTreeBecomeVisibleAction;
		public event Action<VisibleTreeData> OnTreeBecomeInvisibleAction;
		
		public bool IsRestarting { get; private set; }
		
		private bool IsResolutionChanged => this._screenHeight != Screen.height || this._screenWidth != Screen.width;

		public int     VisibileTreesNumber => this.VisibleTrees.Count;

		protected void Awake () 
		{
			this._mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
			this._collider      = this.GetComponent<MeshCollider>();
		}
		
		protected void Start () 
		{
			this.BuildMesh();
		}

		/// <summary>
		/// The pose is copied every frame because the frustum corners are set as local vertices,
		/// and they only line up with the view when this object sits on the camera.
		/// </summary>
		protected void LateUpdate() 
		{
			this.transform.position = this._mindMapCamera.CachedTransform.position;
			this.transform.rotation = this._mindMapCamera.CachedTransform.rotation;

			if (this.IsResolutionChanged)
			{
				this.RecalculateMeshSize(this._mindMapCamera.CachedCamera.nearClipPlane, this._mindMapCamera.CachedCamera.farClipPlane);
				this._screenHeight = Screen.height;
				this._screenWidth  = Screen.width;
			}
		}

		/// <summary>
		/// An element whose tree has no entry, such as after Clear, is ignored. Otherwise its
		/// tree's count drops by one, and at 0 the entry is removed and marked invisible before the
		/// event is raised.
		/// </summary>
		private void OnTriggerExit (Collider other)
		{
			var mapElement = other.GetComponent<IMapLayoutElement>();
			if (mapElement == null)
				return;
				
			var node = mapElement.Node;
			if (!this.VisibleTrees.TryGetValue(node.RootNodeId, out var visibleTreeData))
				return;

			visibleTreeData.VisibleNodesCount--;
			
			if (visibleTreeData.VisibleNodesCount == 0)
			{
				this.VisibleTrees.Remove(visibleTreeData.RootNodeId);
				visibleTreeData.IsVisible = false;
				this.OnTreeBecomeInvisibleAction?.Invoke(visibleTreeData);
			}
		}

		/// <summary>
		/// The first element of a tree creates an entry with count 1 and raises the visible event.
		/// Later ones only increment it. For example, three nodes of one root entering give one
		/// event and a count of 3.
		/// </summary>
		private void OnTriggerEnter (Collider other)
		{
			var mapElement = other.GetComponent<IMapLayoutElement>();
			if (mapElement == null)
				return;
				
			var node = mapElement.Node;
			if (!this.VisibleTrees.TryGetValue(node.RootNodeId, out var visibleTreeData))
			{
				visibleTreeData = new VisibleTreeData
				{
					RootNodeId        = node.RootNodeId,
					VisibleNodesCount = 1,
					IsVisible         = true
				};
				this.VisibleTrees.Add(visibleTreeData.RootNodeId, visibleTreeData);
				this.OnTreeBecomeVisibleAction?.Invoke(visibleTreeData);
			}
			else
				visibleTreeData.VisibleNodesCount++;
		}

		/// <summary>
		/// Calls made while the coroutine is still running return without doing anything.
		/// </summary>
		public void Reboot()
		{
			if (this.IsRestarting)
				return;

			this.Clear();
			this.IsRestarting = true;
			this.StartCoroutine(this.Restart());
		}

		/// <summary>
		/// Empties the dictionary without raising invisible events or resetting IsVisible on the
		/// removed entries.
		/// </summary>
		public void Clear()
		{
			this.VisibleTrees.Clear();
		}

		/// <summary>
		/// Shrinks the volume to a thin slab for one physics step, then restores the real clip planes, so
		/// colliders leave and re-enter and the visible trees are counted again from an empty
		/// dictionary.
		/// </summary>
		private IEnumerator Restart()
		{
			this.RecalculateMeshSize(NearClipPlaneRestartValue, FarClipPlaneRestartValue);
			// Waiting for the fixed step lets the physics pass report exits against the collapsed
			// volume before the full size is restored.
			yield return new WaitForFixedUpdate();
			this.RecalculateMeshSize(this._mindMapCamera.CachedCamera.nearClipPlane, this._mindMapCamera.CachedCamera.farClipPlane);
			this.IsRestarting = false;
		}

		/// <summary>
		/// frustumCornersNear receives the corners at the farClipPlane distance and
		/// frustumCornersFar those at nearClipPlane. As a result, vertices 0–3 lie on the near
		/// plane and 4–7 on the far plane, which is the order BuildMesh's triangles index.
		/// </summary>
		private void RecalculateMeshSize (float nearClipPlane, float farClipPlane)
		{
			var cachedCamera = this._mindMapCamera.CachedCamera;
			var meshVertices = this._cameraMesh.vertices;

			var frustumCornersNear = new Vector3[4];
			cachedCamera.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), farClipPlane, Camera.MonoOrStereoscopicEye.Mono, frustumCornersNear);
			
			var frustumCornersFar = new Vector3[4];
			cachedCamera.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), nearClipPlane, Camera.MonoOrStereoscopicEye.Mono, frustumCornersFar);
			
			for (int i = 0; i < 4; i++)
			{
				meshVertices[i]     = frustumCornersFar[i];
				meshVertices[i + 4] = frustumCornersNear[i];
			}

			this._cameraMesh.vertices    = meshVertices;
			// Assigning sharedMesh again makes the collider use the moved vertices.
			this._collider.sharedMesh    = this._cameraMesh;
		}

		/// <summary>
		/// Vertices must exist before triangles are assigned, since triangle indices must refer to
		/// existing vertices. The eight zero vectors are therefore set first and then filled by
		/// RecalculateMeshSize.
		/// </summary>
		private void BuildMesh()
		{
			this._cameraMesh = new Mesh();

			var verts = new Vector3[8];
			for (int i = 0; i < 8; i++)
				verts[i] = new Vector3();

			this._cameraMesh.vertices    = verts;
			this.RecalculateMeshSize(this._mindMapCamera.CachedCamera.nearClipPlane, this._mindMapCamera.CachedCamera.farClipPlane);

			// Two triangles per face of the box: the near quad, the far quad, then the four sides
			// joining vertex i to i + 4.
			int[] tris = new[]
			{
				0, 1, 2, 2, 3, 0,
				4, 5, 6, 6, 7, 4,
				0, 4, 5, 5, 1, 0,
				1, 5, 6, 6, 2, 1,
				2, 6, 7, 7, 3, 2,
				0, 7, 4, 3, 7, 0
			};

			this._cameraMesh.triangles = tris;
			this._collider.sharedMesh  = this._cameraMesh;
		}
	}
}
