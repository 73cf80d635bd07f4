/*
 * Drives a set of IScroller items together from one coroutine. Callers fill the list with
 * ClearItems and AddScrollingItem, call InitItems, then StartScrolling. StartScrolling resets
 * every item and loops: wait, scroll every item that needs it each frame until it reports
 * IsScrollingEnded, wait again, reset, and repeat until StopScrolling. The mesh-based scroller's
 * reset reads bounds set by its Init, so InitItems must come before StartScrolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class TextMeshProUGUIScrollerManager : MonoBehaviour
    {
        /// <summary>
        /// Copied into every item's Speed when scrolling starts, replacing each item's own value.
        /// </summary>
        [SerializeField] 
        private float _overrideScrollingSpeed;

        [SerializeField, 
         Tooltip("When text position is reset, scrolling will be delayed for specified amount of seconds.")]
        private float _delayBeforeScrollingStarts;
        [SerializeField, 
         Tooltip("After the scrolling ends, text will freeze for specified amount of seconds.")]
        private float _delayBetweenScrollingIterations;

        /// <summary>
        /// Handle of the running loop, so a new StartScrolling or a StopScrolling can stop it.
        /// </summary>
        private Coroutine _scrollingCoroutine;
        private readonly List<IScroller> _scrollingItems = new List<IScroller>();
        /// <summary>
        /// Items still scrolling in the current pass; rebuilt after every pass.
        /// </summary>
        private readonly List<IScroller> _cachedItemsToScroll = new List<IScroller>();

        public void ClearItems()
        {
            _scrollingItems.Clear();
        }

        public void AddScrollingItem(IScroller scrollingItem)
        {
            _scrollingItems.Add(scrollingItem);
        }

        public void InitItems()
        {
            foreach (var scroller in _scrollingItems)
            {
                scroller.Init();
            }
        }
        
        public void StartScrolling()
        {
            // Stops an earlier loop first, so only one coroutine moves the items.
            if (_scrollingCoroutine != null)
                StopCoroutine(_scrollingCoroutine);

            foreach (var scrollingItem in _scrollingItems)
            {
                scrollingItem.ResetTextPosition();
            }
            
            _scrollingCoroutine = StartCoroutine(ScrollItems());
        }

        public void StopScrolling()
        {
            if (_scrollingCoroutine != null)
                StopCoroutine(_scrollingCoroutine);
        }

        private IEnumerator ScrollItems()
        {
            foreach (var scrollingItem in _scrollingItems)
            {
                scrollingItem.Speed = _overrideScrollingSpeed;
            }
            
            // multiple texts need to be scrolled simultaneously
            _cachedItemsToScroll.Clear();
            foreach (var scrollingItem in _scrollingItems)
            {
                if (scrollingItem.ShouldScroll)
                    _cachedItemsToScroll.Add(scrollingItem);
            }
            
            // Runs until the coroutine is stopped; with no items to scroll it still cycles through
            // the two delays and the resets.
            while (true )
            {
                yield return new WaitForSeconds(_delayBeforeScrollingStarts);
            
                while (_cachedItemsToScroll.Count > 0)
                {
                    var timeDelta = Time.deltaTime;
                    // All items get the same frame delta, and iterating backwards lets finished
                    // items be removed without skipping the next one.
                    for (var i = _cachedItemsToScroll.Count - 1; i >= 0; --i)
                    {
                        var scrollingItem = _cachedItemsToScroll[i];
                        scrollingItem.Scroll(timeDelta);
                        if (scrollingItem.IsScrollingEnded)
                            _cachedItemsToScroll.RemoveAt(i);
                    }
                    yield return null;
                }

                // Each pass is followed by this pause, then a reset, then the start delay again at
                // the top of the loop.
                yield return new WaitForSeconds(_delayBetweenScrollingIterations);
            
                // reinitialize elements that should be scrolled
                _cachedItemsToScroll.Clear();
                foreach (var scrollingItem in _scrollingItems)
                {
                    scrollingItem.ResetTextPosition();
                    
                    if (scrollingItem.ShouldScroll)
                        _cachedItemsToScroll.Add(scrollingItem);
                }
            }
        }
    }
}
