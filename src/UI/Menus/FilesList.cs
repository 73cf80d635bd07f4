/*
 * Displays a directory listing built from pooled FileItem objects. A ".." entry is created once in
 * Start and kept at sibling index 0. Fill() replaces all other entries, sorts directories before
 * files with names in order inside each group, and places them after "..". Every selection is
 * reported through OnItemSelectedEvent as (full path, is directory, is the ".." entry).
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public class FilesList : MonoBehaviour
    {
        public event Action<string, bool, bool> OnItemSelectedEvent;

        public GameObjectPool pool;

        [HideInInspector]
        private FileItem upRootItem;

        private List<FileItem> items = new List<FileItem>();

        protected void Start()
        {
            // The ".." entry is not added to items, so ClearItems never deactivates or
            // unsubscribes it between fills.
            upRootItem = pool.Borrow<FileItem>();
            upRootItem.Setup("..", true);
            upRootItem.OnSelectEvent += OnItemSelected;
            upRootItem.transform.SetSiblingIndex(0);
        }

        protected void OnDestroy()
        {
            if (upRootItem != null)
            {
                upRootItem.OnSelectEvent -= OnItemSelected;
            }

            OnItemSelectedEvent = null;
            ClearItems();
        }

        public void Fill(string[] directories, string[] files)
        {
            // Old entries are released before the pool is sized, so their objects are inactive
            // again when SetPoolSize runs for the new count.
            ClearItems();

            int itemsCount = directories.Length + files.Length;
            pool.SetPoolSize(itemsCount);

            foreach (string directory in directories)
            {
                FileItem item = pool.Borrow<FileItem>();
                item.Setup(directory, true);
                item.OnSelectEvent += OnItemSelected;
                items.Add(item);
            }
            foreach (string file in files)
            {
                FileItem item = pool.Borrow<FileItem>();
                item.Setup(file, false);
                item.OnSelectEvent += OnItemSelected;
                items.Add(item);
            }
            // Example: directories ["b", "a"] and files ["c.json"] sort to a, b, c.json and get
            // sibling indices 1, 2 and 3 below "..".
            items.Sort(DirectoriesFirstSortedByNamePredicate);

            for (int i = 0; i < items.Count; ++i)
            {
                items[i].transform.SetSiblingIndex(i + 1);
            }
        }

        private int DirectoriesFirstSortedByNamePredicate(FileItem lhs, FileItem rhs)
        {
            // The XOR is true only when exactly one of the two is a directory. For lhs as a
            // directory and rhs as a file, false.CompareTo(true) is -1, which puts the directory
            // first.
            if (lhs.isDirectory ^ rhs.isDirectory)
            {
                return rhs.isDirectory.CompareTo(lhs.isDirectory);
            }
            else
            {
                // Entries of the same kind are ordered by full path with string.CompareTo, which
                // compares using the current culture.
                return lhs.fullFileName.CompareTo(rhs.fullFileName);
            }
        }

        private void OnItemSelected(FileItem item)
        {
            bool isUpRootItem = (item == upRootItem);
            if (OnItemSelectedEvent != null)
            {
                OnItemSelectedEvent(item.fullFileName, item.isDirectory, isUpRootItem);
            }
        }

        private void ClearItems()
        {
            foreach (FileItem item in items)
            {
                // Handlers are removed before deactivation, so a reused pooled item never reports
                // to this list twice.
                item.OnSelectEvent -= OnItemSelected;
                item.gameObject.SetActive(false);
            }
            items.Clear();
        }
    }
}
