/*
 * Keeps inactive instances of a prefab under this object and hands them out by activating one.
 * Borrow scans round-robin from a cursor for an inactive entry, and grows the pool by increaseBy
 * after a full lap finds none. ReturnItem and ReturnAll deactivate entries and parent them back
 * here. An entry's active flag is the only record of whether it is borrowed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Utils
{
    public class GameObjectPool : CachedBehaviour
    {
        public GameObject prefab;
        public int initialSize = 10;
        public int increaseBy = 10;

        private readonly List<Transform> _pool = new List<Transform>();
        private int _currentIndex = 0;

        public int Size
        {
            get { return _pool.Count; }
        }

        protected void Awake()
        {
            SetPoolSize(initialSize);
        }

        public void SetPoolSize(int newSize)
        {
            // The pool only grows; a requested size smaller than or equal to the current one is
            // ignored.
            if (_pool != null && newSize <= _pool.Count)
            {
                return;
            }

            for (int i = _pool.Count; i < newSize; i++)
            {
                GameObject element = Instantiate(prefab);
                element.transform.SetParent(transform);
                element.transform.localScale = Vector3.one;
                element.SetActive(false);
                _pool.Add(element.transform);                
            }
        }

        public T Borrow<T>() where T : class
        {
            if (Size == 0)
            {
                SetPoolSize(initialSize);
            }

            T item = null;
            bool found = false;
            // Example: with 10 entries all active and the cursor at 3, the scan checks 3 to 9 and
            // then 0 to 2. The pool grows to 20 when the cursor comes back to 3, and the scan goes
            // on until it returns entry 10.
            int firstChecked = _currentIndex;

            while (!found)
            {
                Transform entryTransform = _pool[_currentIndex];

                if (!entryTransform.gameObject.activeSelf)
                {
                    item = entryTransform.GetComponent<T>();
                    found = true;

                    // When the prefab lacks T, the entry stays inactive and null is returned; the
                    // search still ends here.
                    if(item == null)
                    {
                        Log.Error("Failed to borrow item for requested component " + typeof(T) + " doesn't exist on GameObject.");
                    }
                    else
                    {
                        entryTransform.gameObject.SetActive(true);
                        entryTransform.localPosition = Vector3.zero;
                        entryTransform.localRotation = Quaternion.identity;
                        entryTransform.localScale = Vector3.one;
                    }
                }

                _currentIndex = (_currentIndex + 1) % _pool.Count;

                if (_currentIndex == firstChecked)
                {
                    SetPoolSize(Size + increaseBy);
                }
            }

            return item;
        }
        
        public void ReturnAll() {
            if (_pool == null) { return ; }
            
            foreach (var pooledItem in _pool)
            {
                ReturnItem(pooledItem);
            }
        }

        public void ReturnItem(Transform itemTransform)
        {
            itemTransform.gameObject.SetActive(false);
            // Reparenting under the pool undoes any parent a borrower assigned.
            itemTransform.transform.SetParent(CachedTransform);
        }

    }
}
