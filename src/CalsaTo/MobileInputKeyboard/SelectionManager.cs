/*
 * Keeps one registered selectable and confirms its deselection one frame late. A deselect event
 * from the selectable or from any registered dispatcher starts a one-frame coroutine that confirms
 * the deselection. A select event from either source in that frame stops the coroutine, so focus
 * moving between the selectable and a dispatcher does not confirm a deselection. Only the
 * selectable's own select events are confirmed back to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    public class SelectionManager : MonoBehaviour
    {
        private IManagedSelectable _managedSelectable;
        private readonly List<ISelectableEventsDispatcher> _dispatchers = new List<ISelectableEventsDispatcher>();
        /// <summary>
        /// Handle of the pending one-frame deselection. Each new deselect stops the old one first,
        /// so at most one is pending.
        /// </summary>
        private Coroutine _delayDeselectionCoroutine;
        
        public void RegisterManagedSelectable(IManagedSelectable managedSelectable)
        {
            // Drops the previous selectable first, which stops any pending deselection and sends
            // it a deselect confirmation with null event data. With nothing registered yet, that
            // call returns at once.
            UnregisterManagedSelectable(_managedSelectable);
            
            _managedSelectable = managedSelectable;
            _managedSelectable.OnManageDeselectEvent += OnManagedSelectableDeselectEvent;
            _managedSelectable.OnManageSelectEvent += OnManagedSelectableSelectEvent;
        }
        
        public void UnregisterManagedSelectable(IManagedSelectable managedSelectable)
        {
            // Does nothing when nothing is registered or when the argument is not the registered
            // instance, so an unregister call for an older selectable cannot detach a newer one.
            if(ReferenceEquals(_managedSelectable, null) || !ReferenceEquals(managedSelectable, _managedSelectable))
                return;

            if (_delayDeselectionCoroutine != null)
            {
                StopCoroutine(_delayDeselectionCoroutine);
                _delayDeselectionCoroutine = null;
            }

            _managedSelectable.OnManageSelectEvent -= OnManagedSelectableSelectEvent;
            _managedSelectable.OnManageDeselectEvent -= OnManagedSelectableDeselectEvent;
            _managedSelectable = null;
            managedSelectable.OnDeselectConfirmation(null);
        }

        private void OnManagedSelectableSelectEvent(BaseEventData eventData)
        {
            if (_delayDeselectionCoroutine != null)
            {
                StopCoroutine(_delayDeselectionCoroutine);
            }
            _managedSelectable.OnSelectConfirmation(eventData);
        }
        
        private void OnManagedSelectableDeselectEvent(BaseEventData eventData)
        {
            if (_delayDeselectionCoroutine != null)
            {
                StopCoroutine(_delayDeselectionCoroutine);
            }
            _delayDeselectionCoroutine = StartCoroutine(DelayDeselection(eventData));
        }

        private IEnumerator DelayDeselection(BaseEventData eventData)
        {
            // Waiting one frame lets a select event in the same frame stop this coroutine before
            // the confirmation runs.
            yield return null;
            // Skips the confirmation when no selectable is registered, as when a dispatcher
            // deselects with nothing registered.
            _managedSelectable?.OnDeselectConfirmation(eventData);
        }

        public void RegisterDispatcher(ISelectableEventsDispatcher dispatcher)
        {
            _dispatchers.Add(dispatcher);
            dispatcher.OnManageSelectEvent += OnDispatcherSelectEvent;
            dispatcher.OnManageDeselectEvent += OnDispatcherDeselectEvent;
        }
        
        public void UnregisterDispatcher(ISelectableEventsDispatcher dispatcher)
        {
            _dispatchers.Remove(dispatcher);
            dispatcher.OnManageSelectEvent -= OnDispatcherSelectEvent;
            dispatcher.OnManageDeselectEvent -= OnDispatcherDeselectEvent;
        }
        
        private void OnDispatcherDeselectEvent(BaseEventData eventData)
        {
            if (_delayDeselectionCoroutine != null)
            {
                StopCoroutine(_delayDeselectionCoroutine);
            }
            _delayDeselectionCoroutine = StartCoroutine(DelayDeselection(eventData));
        }

        /// <summary>
        /// Only cancels a pending deselection. Unlike the managed selectable's own select event, it
        /// sends no select confirmation.
        /// </summary>
        private void OnDispatcherSelectEvent(BaseEventData obj)
        {
            if (_delayDeselectionCoroutine != null)
            {
                StopCoroutine(_delayDeselectionCoroutine);
            }
        }
    }
}
