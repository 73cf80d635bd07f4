/*
 * Lays out a long list of variable-size items along one axis while keeping only a small pool of
 * item views, and recycles those views as the scroll position moves. Callers size the layout-data
 * buffer with SetItemsCount, fill each entry with AddItem(layoutIndex, dataIndex, size), add
 * pooled views with AddItem(item), then call one of the Initialize overloads. Initialize computes
 * the content size and every item's position. On scroll, the ScrollRect's normalized value goes to
 * ReorderItemsByPos, which binary-searches the precomputed normalized positions and moves views
 * from one end of the pool to the other. The data provider fills each view whenever its layout
 * index changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.UI.Components.OptimizedLayout
{
	public class OptimizedLayout : MonoBehaviour
	{
		public ScrollRect ScrollRect;
		/// <summary>
		/// Gap between consecutive items along the layout axis, in the content's local units; the
		/// content size includes it once per item after the first.
		/// </summary>
		public float Spacing;
		public ScrollViewDirection Direction;

		public RectTransform Content { get; private set; }
		public RectTransform Viewport { get; private set; }

		private int _numItems;
		/// <summary>
		/// Layout index held by _items[0]; pooled view i shows layout index _topItemLayoutIndex +
		/// i.
		/// </summary>
		private int _topItemLayoutIndex;
		/// <summary>
		/// First index of the window the viewport needs, already widened by the buffer count and
		/// clamped at zero.
		/// </summary>
		private int _topVisibleItemLayoutIndex;
		/// <summary>
		/// Layout index of the last pooled view that holds real data, clamped to the last valid
		/// layout index.
		/// </summary>
		private int _bottomItemLayoutIndex;
		/// <summary>
		/// Number of extra items kept ready past each edge of the viewport, so they are in place
		/// before they scroll into view.
		/// </summary>
		private int _itemsUsedAsBufferCount = 2;

		/// <summary>
		/// Viewport length as a fraction of the scrollable range; a 100-unit viewport over 500
		/// units of content gives 100 / 400 = 0.25, so normPos + 0.25 is the viewport's far edge.
		/// </summary>
		private float _viewportNormalizedScrollingSize;

		/// <summary>
		/// Pool of item views in layout order; ReorderItemsByPos rotates it by moving views between
		/// its ends rather than creating new ones.
		/// </summary>
		private readonly List<IOptimizedLayoutItem> _items = new List<IOptimizedLayoutItem>();

		private IOptimizedLayoutItemsDataProvider DataProvider;

		//Data buffer to store layout info about items
		private ItemLayoutData[] _itemsLayoutDataBuffer = new ItemLayoutData[256];
		/// <summary>
		/// Number of leading buffer entries in use; entries past it may hold stale data and are not
		/// read by searches or layout.
		/// </summary>
		private int _itemsInLayoutDataBufferCount;

		private static readonly ItemLayoutDataByNormalizedPositionComparer ItemLayoutDataComparer = new ItemLayoutDataByNormalizedPositionComparer();
		
		private static readonly ItemLayoutDataByOffsetComparer OffsetComparer = new ItemLayoutDataByOffsetComparer();

		/// <summary>
		/// Array.BinarySearch passes the array element as x and the searched float as y, so this
		/// relies on normalized positions growing with layout index.
		/// </summary>
		class ItemLayoutDataByNormalizedPositionComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((ItemLayoutData)x).NormalizedPositionInLayout.CompareTo((float)y);
			}
		}
		
		/// <summary>
		/// Compares the searched coordinate against the element's, the reverse of the usual order,
		/// so vertical positions, which fall further below zero as the index grows, search as if
		/// ascending.
		/// </summary>
		class ItemLayoutDataByOffsetComparer : IComparer
		{
			public ScrollViewDirection ScrollViewDirection;
			
			public int Compare(object x, object y)
			{
				float currentValue = this.ScrollViewDirection == ScrollViewDirection.Horizontal
					? ((ItemLayoutData) x).PositionInLayout.x
					: ((ItemLayoutData) x).PositionInLayout.y;
				return ((float)y).CompareTo(currentValue);
			}
		}

		/// <summary>
		/// Vertical items advance downward from the top of the content, so their positions have
		/// negative y.
		/// </summary>
		private Vector3 GetLayoutDirectionVector()
		{
			return Direction == ScrollViewDirection.Horizontal ? Vector3.right : Vector3.down;
		}

		public int TopVisibleItemLayoutIndex => _topVisibleItemLayoutIndex;

		public int ItemsCount => _items.Count;

		public Vector2 ScrollPosition => Content.anchoredPosition;

		private void Awake()
		{
			// The comparer is static and shared, so its direction is also set again before each
			// search.
			OffsetComparer.ScrollViewDirection = Direction;
			ScrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
			Content = ScrollRect.content;
			Viewport = ScrollRect.viewport;
		}

		/// <summary>
		/// Gets item view for given layout index
		/// </summary>
		public IOptimizedLayoutItem GetItemByLayoutIndex(int layoutIndex)
		{
			// Translates a layout index into a pool slot; indices outside the current pool window
			// give null.
			int itemIndex = layoutIndex - _topItemLayoutIndex;
			return itemIndex >= 0 && itemIndex < _items.Count ? _items[itemIndex] : null;
		}

		/// <summary>
		/// Returns item view located under the pointer
		/// </summary>
		public IOptimizedLayoutItem GetItemByPointerEventData(PointerEventData eventData)
		{
			// Pointer is taken into Content's local space so it compares directly with
			// PositionInLayout, which is measured from the content origin.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(Content, eventData.position,
				eventData.pressEventCamera, out Vector2 pointerPos);
			int layoutIndex = GetItemLayoutIndexByPositionInLayout(Direction == ScrollViewDirection.Vertical ? pointerPos.y : pointerPos.x);
			return GetItemByLayoutIndex(layoutIndex);
		}

		public ItemLayoutData GetLayoutData(int layoutIndex)
		{
			// Null at or beyond the used count, even if the buffer still holds an entry there.
			return layoutIndex < _itemsInLayoutDataBufferCount ? _itemsLayoutDataBuffer[layoutIndex] : null;
		}

		/// <summary>
		/// Ensures that underlying data collections have enough space to hold information for given amount of items
		/// </summary>
		public void SetItemsCount(int count)
		{
			// Only grows the buffer; lowering the count just marks trailing entries unused.
			if (_itemsLayoutDataBuffer.Length < count)
			{
				ResizeBuffer(count);
			}

			_itemsInLayoutDataBufferCount = count;
		}

		public void AddItem(int layoutIndex, int dataIndex, Vector2 size)
		{
			if (layoutIndex >= _itemsLayoutDataBuffer.Length)
			{
				ResizeBuffer(Mathf.Max(layoutIndex, _itemsLayoutDataBuffer.Length + 1));
			}

			// Entries are created once and reused; Clear resets an existing entry before its size
			// and data index are overwritten.
			if(_itemsLayoutDataBuffer[layoutIndex] == null)
			{
				_itemsLayoutDataBuffer[layoutIndex] = new ItemLayoutData();
			}

			_itemsLayoutDataBuffer[layoutIndex].Clear();
			_itemsLayoutDataBuffer[layoutIndex].Size = size;
			_itemsLayoutDataBuffer[layoutIndex].DataIndex = dataIndex;
		}

		private void ResizeBuffer(int desiredSize)
		{
			if (desiredSize <= _itemsLayoutDataBuffer.Length)
			{
				return;
			}

			int power = 8; // 8 corresponds to 256 (next initial capacity once resized)
			float computerdCapacity = Mathf.Pow(2, power);

			// Capacity becomes the smallest power of two from 256 up that is at least desiredSize:
			// 300 gives 512, 1000 gives 1024.
			while (desiredSize > computerdCapacity)
			{
				power++;
				computerdCapacity = Mathf.Pow(2, power);
			}

			Array.Resize(ref _itemsLayoutDataBuffer, (int)computerdCapacity);
		}

		/// <summary>
		/// Lays everything out, then scrolls so item showItemAtIndex is at the viewport's top, or
		/// as close as the content end allows.
		/// </summary>
		public void Initialize(IOptimizedLayoutItemsDataProvider dataProvider, int showItemAtIndex)
		{
			Initialize(dataProvider);
			ScrollToItem(showItemAtIndex);
		}
		
		public void Initialize(IOptimizedLayoutItemsDataProvider dataProvider, Vector2 scrollPosition)
		{
			Initialize(dataProvider);
			
			Content.anchoredPosition = scrollPosition;
			
			// Maps the anchored position into layout coordinates: for a vertical list, anchored y
			// 200 times the down vector gives -200, the PositionInLayout at that depth.
			var transformedProjection = VectorsExtensions.MultiplyAxis(scrollPosition, (Vector2)GetLayoutDirectionVector());
			_topItemLayoutIndex = GetItemLayoutIndexByPositionInLayout(Direction == ScrollViewDirection.Horizontal ? transformedProjection.x : transformedProjection.y);
			_topItemLayoutIndex = Mathf.Min(_topItemLayoutIndex, Mathf.Max(0, _itemsInLayoutDataBufferCount - _items.Count));
			SetupItems();
		}

		/// <summary>
		/// Every entry below the used count must already be filled with AddItem, since layout reads
		/// each one; pooled views are placed afterwards by the public overloads.
		/// </summary>
		private void Initialize(IOptimizedLayoutItemsDataProvider dataProvider)
		{
			DataProvider = dataProvider;

			Vector2 containerSize = Vector2.zero;

			containerSize = CalculateContainerSize();

			Content.SetSize(containerSize);
			RecalculateLayout(containerSize);
		}

		/// <summary>
		/// Recomputes content size and positions without reassigning pooled views;
		/// UpdateItemsPosition moves them to their new places.
		/// </summary>
		public void RebuildLayout()
		{
			Vector2 containerSize = CalculateContainerSize();

			Content.SetSize(containerSize);
			RecalculateLayout(containerSize);
		}

		public void ScrollToItem(int itemIndex)
		{
			SetupContainerMargin(itemIndex);
			// Keeps the pool from starting too late: with 100 items and a pool of 10, index 95
			// becomes 90, so all ten views get data.
			_topItemLayoutIndex = Mathf.Min(itemIndex, Mathf.Max(0, _itemsInLayoutDataBufferCount - _items.Count));
			SetupItems();
		}

		public void ScrollToPositionClamped(Vector2 anchoredPosition)
		{
			// maxPos is the furthest scroll that keeps the viewport filled: 500-tall content in a
			// 100-tall viewport gives (0, 400), and the position is clamped between zero and that.
			Vector2 maxPos = -VectorsExtensions.MultiplyAxis(
				Vector2.Max(Vector2.zero, Content.GetSize() - ScrollRect.viewport.GetSize()),
				(Vector2)GetLayoutDirectionVector());

			anchoredPosition = Vector2.Min(anchoredPosition, maxPos);
			anchoredPosition = Vector2.Max(anchoredPosition, Vector2.zero);

			ScrollToPosition(anchoredPosition);
		}

		public void ScrollToPosition(Vector2 anchoredPosition)
		{
			Content.anchoredPosition = anchoredPosition;
		}

		/// <summary>
		/// Refreshes data for every pooled view without changing which layout index each shows.
		/// </summary>
		public void UpdateItemsData()
		{
			foreach (var item in _items)
			{
				DataProvider.ProvideDataForItem(item);
			}
		}

		private void SetupContainerMargin(int showItemAtIndex)
		{
			// Puts the item's start at the viewport's top: an item at y -450 needs anchored y 450,
			// which Vector2.Min lowers to 400 for 500 units of content in a 100-unit viewport.
			var itemLayoutData = _itemsLayoutDataBuffer[showItemAtIndex];
			var firstVisibleItemOffset = -itemLayoutData.PositionInLayout;
			var maxPos = -VectorsExtensions.MultiplyAxis(
				Vector2.Max(Vector2.zero, Content.GetSize() - ScrollRect.viewport.GetSize()),
				(Vector2)GetLayoutDirectionVector());
			Content.anchoredPosition = Vector2.Min(firstVisibleItemOffset, maxPos);
		}

		private void RecalculateLayout(Vector2 containerSize)
		{
			var layoutDirection = GetLayoutDirectionVector();
			var isHorizontal = Direction == ScrollViewDirection.Horizontal;
			var spacingOffset = layoutDirection * Spacing;
			var itemPos = Vector3.zero;
			var viewPortSize = Viewport.GetSize();

			// Normalized positions are measured against the scrollable range, so 0 is the top
			// scroll position and 1 the bottom-most.
			Vector2 scrollableAreaSize = containerSize - viewPortSize;

			_viewportNormalizedScrollingSize = isHorizontal
				? viewPortSize.x / scrollableAreaSize.x
				: viewPortSize.y / scrollableAreaSize.y;

			for (var i = 0; i < _itemsInLayoutDataBufferCount; i++)
			{
				var data = _itemsLayoutDataBuffer[i];
				// Each item starts where the previous ended plus spacing: heights 50 with spacing
				// 10 give starts 0, -60, -120. Margins are added after the start is recorded,
				// pushing the next item down.
				data.PositionInLayout = itemPos;
				// An item at y -200 with 400 units of scrollable range gets 0.5.
				data.NormalizedPositionInLayout = Mathf.Abs(isHorizontal
					? itemPos.x / scrollableAreaSize.x
					: itemPos.y / scrollableAreaSize.y);
				itemPos += layoutDirection.MultiplyAxis((Vector3)data.Size);
				itemPos += spacingOffset;
				itemPos.y += layoutDirection.y * data.MarginTop;
				itemPos.y += layoutDirection.y * data.MarginBottom;
			}
		}

		/// <summary>
		/// Sums sizes along the axis with one spacing between each pair and takes the largest size
		/// across it; three 50-tall items with spacing 10 give 170.
		/// </summary>
		private Vector2 CalculateContainerSize()
		{
			var isHorizontal = Direction == ScrollViewDirection.Horizontal;
			var containerSize = Vector2.zero;

			for (var i = 0; i < _itemsInLayoutDataBufferCount; i++)
			{
				var data = _itemsLayoutDataBuffer[i];

				if (isHorizontal)
				{
					containerSize.x += data.Size.x;
					containerSize.y = Mathf.Max(containerSize.y, data.Size.y);

					if (i > 0)
					{
						containerSize.x += Spacing;
					}
				}
				else
				{
					containerSize.x = Mathf.Max(containerSize.x, data.Size.x);
					containerSize.y += data.Size.y + data.MarginTop + data.MarginBottom;
					
					if (i > 0)
					{
						containerSize.y += Spacing;
					}
				}
			}

			return containerSize;
		}

		public void UpdateItemsPosition()
		{
			for (var i = 0; i < _items.Count; i++)
			{
				var item = _items[i];
				var layoutIndex = _topItemLayoutIndex + i;

				if (layoutIndex < _itemsInLayoutDataBufferCount)
				{
					var data = _itemsLayoutDataBuffer[layoutIndex];
					UpdateItemPosition(item, data);
				}
				else
				{
					// Views past the end of the data are parked far outside the viewport instead
					// of being disabled.
					item.RectTransform.anchoredPosition = Vector2.one * 10000;
				}
			}
		}

		/// <summary>
		/// Full reset used after initialization and jumps: assigns consecutive layout indices from
		/// _topItemLayoutIndex, sizes and places each view, and requests its data.
		/// </summary>
		private void SetupItems()
		{
			bool isHorizontal = Direction == ScrollViewDirection.Horizontal;

			for (int i = 0; i < _items.Count; i++)
			{
				var item = _items[i];
				var layoutIndex = _topItemLayoutIndex + i;

				if (layoutIndex < _itemsInLayoutDataBufferCount)
				{
					var data = _itemsLayoutDataBuffer[layoutIndex];

					// Vertical items anchor at the content's top-right corner and horizontal items
					// at its left middle.
					item.RectTransform.anchorMax = isHorizontal ? new Vector2(0, 0.5f) : new Vector2(1f, 1f);
					item.RectTransform.anchorMin = isHorizontal ? new Vector2(0, 0.5f) : new Vector2(1f, 1f);

					SetupItem(item, data);
					item.LayoutIndex = layoutIndex;
					DataProvider.ProvideDataForItem(item);
				}
				else
				{
					item.RectTransform.anchoredPosition = Vector2.one * 10000;
				}
			}

			// With fewer items than pool views, this stops at the last item rather than at an
			// empty slot.
			_bottomItemLayoutIndex =
				Mathf.Min(_topItemLayoutIndex + _items.Count - 1, _itemsInLayoutDataBufferCount - 1);
		}

		private void SetupItem(IOptimizedLayoutItem item, ItemLayoutData data)
		{
			UpdateItemPosition(item, data);
			item.RectTransform.SetSize(data.Size);
			item.DataIndex = data.DataIndex;
		}

		private void UpdateItemPosition(IOptimizedLayoutItem item, ItemLayoutData data)
		{
			var offset = data.PositionInLayout;
			var layoutDirection = GetLayoutDirectionVector();

			if (Direction == ScrollViewDirection.Vertical)
			{
				// Moves the item's top edge, not its pivot, onto its layout start: a 50-tall item
				// with pivot 0.5 starting at -60 gets y -85, then drops a further MarginTop.
				offset.y -= data.Size.y * (1 - item.RectTransform.pivot.y);
				offset.y += data.MarginTop * layoutDirection.y;
			}

			item.RectTransform.anchoredPosition = offset;
		}

		public void AddItem(IOptimizedLayoutItem item)
		{
			_items.Add(item);
		}

		private void OnScrollRectValueChanged(Vector2 newValue)
		{
			if (Direction == ScrollViewDirection.Vertical)
			{
				// ScrollRect's vertical value is 1 at the top and 0 at the bottom, so it is
				// flipped to match normalized positions, which grow downward; horizontal scrolling
				// recycles nothing.
				ReorderItemsByPos(Mathf.Clamp01(1.0f - newValue.y));
			}
			else
			{
				//Nothing to do here so far
			}
		}

		/// <summary>
		/// Ensures that all needed items are created and items are repositioned accordingly to current scrollRect content position
		/// </summary>
		/// <param name="normPos">Normalized scroll position (0 .. 1)</param>
		public void ReorderItemsByPos(float normPos)
		{
			// Window runs from the item at the viewport's top to the one at its bottom, each
			// widened by the buffer count: at normPos 0.5 with fraction 0.25, the items at 0.5 and
			// 0.75, plus two each side.
			int firstVisibleLayoutIndex = Mathf.Max(0, GetItemLayoutIndexByNormalPosition(normPos) - _itemsUsedAsBufferCount);
			_topVisibleItemLayoutIndex = firstVisibleLayoutIndex;
			var firstBufferLayoutIndex = Mathf.Min(
				GetItemLayoutIndexByNormalPosition(normPos + _viewportNormalizedScrollingSize) +
				_itemsUsedAsBufferCount, _itemsInLayoutDataBufferCount);

			// Nothing moves while the pool already covers the window.
			if (firstVisibleLayoutIndex >= _topItemLayoutIndex &&
			    firstBufferLayoutIndex <= _bottomItemLayoutIndex)
			{
				return;
			}

			// Both branches shift _topItemLayoutIndex and _bottomItemLayoutIndex together, one
			// index per moved view, so the pool stays contiguous.
			var scrollingDown = firstBufferLayoutIndex > _bottomItemLayoutIndex;

			if (scrollingDown)
			{
				// A pool ending at 11 with a window ending at 13 moves two views, to 12 and 13;
				// the loop also stops at the last data index.
				var itemsToMoveCount = Mathf.Max(0, firstBufferLayoutIndex - _bottomItemLayoutIndex);

				var itemTopLayoutIndex = _topItemLayoutIndex + _items.Count - 1;

				for (var i = 1; i <= itemsToMoveCount && itemTopLayoutIndex + i < _itemsInLayoutDataBufferCount; i++)
				{
					var topVisibleItem = _items[0];
					var newLayoutIndex = itemTopLayoutIndex + i;
					var data = _itemsLayoutDataBuffer[newLayoutIndex];
					SetupItem(topVisibleItem, data);
					topVisibleItem.LayoutIndex = newLayoutIndex;
					_items.RemoveAt(0);
					_items.Add(topVisibleItem);
					DataProvider.ProvideDataForItem(topVisibleItem);
					_topItemLayoutIndex++;
					_bottomItemLayoutIndex++;
				}
			}
			else
			{
				// Moves one view from the end to the front for each index between the window's
				// start and the pool's start.
				var itemsToMoveCount = Mathf.Max(0, _topItemLayoutIndex - firstVisibleLayoutIndex);

				for (var i = 1; i <= itemsToMoveCount; i++)
				{
					var newLayoutIndex = _topItemLayoutIndex - 1;
					var bottomItem = _items[_items.Count - 1];
					var data = _itemsLayoutDataBuffer[newLayoutIndex];
					SetupItem(bottomItem, data);
					bottomItem.LayoutIndex = newLayoutIndex;
					_items.RemoveAt(_items.Count - 1);
					_items.Insert(0, bottomItem);
					DataProvider.ProvideDataForItem(bottomItem);
					_topItemLayoutIndex--;
					_bottomItemLayoutIndex--;
				}
			}
		}

		/// <summary>
		/// An exact match returns its index; otherwise the insertion point is stepped back one, so
		/// starts 0, 0.25, 0.5 with position 0.3 give 1. Positions past the last start give the
		/// last item; with no items the result is -1.
		/// </summary>
		private int GetItemLayoutIndexByNormalPosition(float normalPosition)
		{
			int index = Array.BinarySearch(_itemsLayoutDataBuffer, 0, _itemsInLayoutDataBufferCount, normalPosition, ItemLayoutDataComparer);

			if (index < 0)
			{
				index = ~index;

				if (index >= _itemsInLayoutDataBufferCount)
				{
					index = _itemsInLayoutDataBufferCount - 1;
				}
				else
				{
					index = Mathf.Max(0, index - 1);
				}
			}

			return index;
		}

		/// <summary>
		/// Same lookup as GetItemLayoutIndexByNormalPosition but on raw layout coordinates.
		/// </summary>
		public int GetItemLayoutIndexByPositionInLayout(float positionInLayout)
		{
			OffsetComparer.ScrollViewDirection = Direction;
			int index = Array.BinarySearch(_itemsLayoutDataBuffer, 0, _itemsInLayoutDataBufferCount, positionInLayout, OffsetComparer);
		
			if (index < 0)
			{
				index = ~index;
			
				if (index >= _itemsInLayoutDataBufferCount)
				{
					index = _itemsInLayoutDataBufferCount - 1;
				}
				else
				{
					index = Mathf.Max(0, index - 1);
				}
			}

			return index;
		}
	}
}
