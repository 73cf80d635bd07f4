/*
 * Moves a proposed world position for a new root out of existing trees' branch bounds. The
 * constructor gathers each tree's branch bounds and gives them the matrices of its TreeView
 * transform, so containment is tested in that tree's local space. ResolveNewRootPosition pushes
 * the point along camera up, down, right and left, then keeps the result closest to the desired
 * position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
	public class NewRootPositionResolver
	{
		private readonly Vector3 _desiredPosition;
		private readonly Transform _cameraTransform;
		private readonly List<NodeBranchBounds> _bounds;

		public NewRootPositionResolver(Vector3 desiredPosition, Transform cameraTransform, List<SplitsLayoutTree> trees, MindMapVisualsManager mindMapVisualsManager)
		{
			this._desiredPosition  = desiredPosition;
			this._cameraTransform  = cameraTransform;
			this._bounds           = new List<NodeBranchBounds>();

			foreach (var tree in trees)
			{
				var treeView = mindMapVisualsManager.GetTree(tree.rootNode.ID);
				var treeBranchesBounds = tree.GetBranchesBounds();
				
				foreach (var b in treeBranchesBounds)
				{
					b.WorldToLocal = treeView.CachedTransform.worldToLocalMatrix;
					b.LocalToWorld = treeView.CachedTransform.localToWorldMatrix;
				}
				
				this._bounds.AddRange(treeBranchesBounds);
			}
		}
		
		public Vector3 ResolveNewRootPosition()
		{
			var possibleDirections = new Vector3[] {this._cameraTransform.up, -this._cameraTransform.up, this._cameraTransform.right, -this._cameraTransform.right };
			Vector3? result = null;

			foreach (var direction in possibleDirections)
			{
				var newPosition = GetNewRootPosition(this._desiredPosition, direction);
				// Strict comparison keeps the earlier direction on ties, so up wins over down,
				// right and left at equal distance.
				if(result == null || Vector3.Distance(result.Value, this._desiredPosition) > Vector3.Distance(newPosition, this._desiredPosition))
					result = newPosition;
			}
			
			return result == null ? this._desiredPosition : result.Value;
		}
		
		/// <summary>
		/// Each pass looks for a bounds that contains the point and pushes the point just past it.
		/// Each push removes that bounds, so there are at most as many pushes as bounds, and a pass
		/// with no containing bounds ends the loop.
		/// </summary>
		private Vector3 GetNewRootPosition(Vector3 desiredPosition, Vector3 moveDirection)
		{
			var isFree       = false;
			// A copy is taken so that removing bounds here leaves _bounds intact for the other
			// directions.
			var affectBounds = new List<NodeBranchBounds>(this._bounds);

			while (!isFree)
			{
				isFree = true;
				for (var i = 0; i < affectBounds.Count; i++)
				{
					var bounds = affectBounds[i];
					var desiredPositionLocal = bounds.WorldToLocal.MultiplyPoint3x4(desiredPosition);
					var moveDirectionLocal   = bounds.WorldToLocal.MultiplyVector(moveDirection);
					
					var ray = new Ray(desiredPositionLocal, moveDirectionLocal);

					var minDistance = float.MaxValue;
					var isInside = true;
					
					foreach (var plane in bounds.BoundsPlanesLocal)
					{
						// Inside means on the positive side of every plane. One failing plane
						// rules this bounds out.
						if (plane.GetSide(desiredPositionLocal)) continue;
						isInside = false;
						break;
					}
					
					if (!isInside) continue;

					foreach (var plane in bounds.BoundsPlanesLocal)
					{
						// The nearest plane the ray hits from inside is where the point exits the
						// bounds along the move direction.
						if (!plane.Raycast(ray, out var distance) || !(distance < minDistance)) continue;
						minDistance          = distance;
						desiredPositionLocal = ray.GetPoint(distance);
						isFree               = false;
					}

					if (isFree) continue;
					
					desiredPosition = bounds.LocalToWorld.MultiplyPoint3x4(desiredPositionLocal);
					// Moves 10 units beyond the exit point. For example, an exit at (0, 5, 0) with
					// an up direction of (0, 1, 0) gives (0, 15, 0).
					desiredPosition += moveDirection * 10;
					affectBounds.RemoveAt(i);
					
					break;
				}
			}
			
			return desiredPosition;
		}
	}
}
