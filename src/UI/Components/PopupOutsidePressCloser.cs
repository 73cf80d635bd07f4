/*
 * Closes its popup when a press lands outside it. It subscribes to the input manager on Start and
 * unsubscribes on destroy. On each press it raycasts all UI at the press position and closes the
 * popup when nothing is hit or the topmost hit lies outside the popup's hierarchy.
 */
using System.Collections.Generic;
using Scripts.Input;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.UI.Components
{
	[RequireComponent(typeof(PopupView))]
	public class PopupOutsidePressCloser : MonoBehaviour, IPressInputHandler
	{
		private InputManager inputManager;
		private PopupView popup;

		protected void Awake()
		{
			popup = GetComponent<PopupView>();
		}

		protected void Start()
		{
			inputManager = ServiceLocator.Resolve<InputManager>();
			inputManager.SubscribeToPress(this);
		}

		protected void OnDestroy()
		{
			if (inputManager != null)
			{
				inputManager.UnsubscribeFromPress(this);
			}
		}

		public int PressHandlingPriority { get { return 1; } }

		private bool ProcessPressEvent(PressEventData eventData)
		{
			// Presses while the popup is inactive or already closing are left alone.
			if (!gameObject.activeInHierarchy || popup.IsClosing)
			{
				return false;
			}

			var eventSystem = EventSystem.current;
			var pointerData = new PointerEventData(eventSystem);
			pointerData.position = eventData.Position;
			var raycastResults = new List<RaycastResult>();
			eventSystem.RaycastAll(pointerData, raycastResults);

			if (raycastResults.Count == 0)
			{
				popup.Close();
				return false;
			}
			
			var maxDepth = raycastResults[0];

			// Only the topmost hit decides whether the press was inside the popup; results arrive
			// sorted topmost first, so depth is compared only among hits of the same raycaster and sorting.
			foreach (var hit in raycastResults)
			{
				if (hit.module == maxDepth.module && hit.sortingLayer == maxDepth.sortingLayer
					&& hit.sortingOrder == maxDepth.sortingOrder && maxDepth.depth < hit.depth)
				{
					maxDepth = hit;
				}
			}

			var go = maxDepth.gameObject;
			var t = go.transform;

			// IsChildOf is true for the popup's own transform too, so a press on its root counts
			// as inside.
			if (!t.IsChildOf(transform))
			{
				popup.Close();
			}

			// Returns false on every path, including after closing.
			return false;
		}
		
		public bool HandlePress(PressEventData eventData)
		{
			return ProcessPressEvent(eventData);
		}

		public bool HandleUnpress(PressEventData eventData)
		{
			return false;
		}
	}
}
