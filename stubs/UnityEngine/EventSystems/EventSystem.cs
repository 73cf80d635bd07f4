// Stand-in for UnityEngine.EventSystems.EventSystem: the current selection with its select/deselect events, and UI hit-testing through the enabled raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;

        private GameObject _currentSelected;
        private BaseEventData _dummyData;

        public static EventSystem current
        {
            get
            {
                _eventSystems.RemoveAll(e => e == null);
                return _eventSystems.Count > 0 ? _eventSystems[0] : null;
            }
            set
            {
                int index = _eventSystems.IndexOf(value);
                if (index >= 0)
                {
                    _eventSystems.RemoveAt(index);
                    _eventSystems.Insert(0, value);
                }
            }
        }

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        public GameObject firstSelectedGameObject
        {
            get { return m_FirstSelected; }
            set { m_FirstSelected = value; }
        }

        public GameObject currentSelectedGameObject => _currentSelected;

        public bool alreadySelecting { get; private set; }

        private BaseEventData baseEventDataCache => _dummyData ?? (_dummyData = new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == _currentSelected)
                {
                    return;
                }
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
                _currentSelected = selected;
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>Asks each enabled raycaster, then orders the hits as Unity does: higher sorting order first, then the
        /// deeper (later-drawn) graphic, then the order they were found in.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.Enabled.RemoveAll(r => r == null);
            foreach (BaseRaycaster raycaster in BaseRaycaster.Enabled.ToArray())
            {
                if (raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
            // Only sorting order, depth and index are compared here; Unity's comparer also weighs
            // the raycasters' cameras and priorities, the sorting layer and the hit distance, so
            // hits that differ only in those fall back to index.
            raycastResults.Sort((lhs, rhs) => lhs.sortingOrder != rhs.sortingOrder ? rhs.sortingOrder.CompareTo(lhs.sortingOrder)
                : lhs.depth != rhs.depth ? rhs.depth.CompareTo(lhs.depth) : lhs.index.CompareTo(rhs.index));
        }

        /// <summary>
        /// Both overloads always return false in this stub; Unity asks the current input module
        /// whether the pointer is over an object that the event system can hit.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && _currentSelected == null)
            {
                SetSelectedGameObject(m_FirstSelected);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            // The selected object gets its per-frame update event, as the input module sends it.
            if (current == this && _currentSelected != null)
            {
                ExecuteEvents.Execute(_currentSelected, baseEventDataCache, ExecuteEvents.updateSelectedHandler);
            }
        }
    }
}
