/*
 * One row of the mind map list. It shows a file's name, turns its four button clicks into events
 * that carry the item itself, and exposes the name and last edit time for sorting. Share, delete
 * and rename also play the hide-options animation on the MindMapItemAnimations component that
 * RequireComponent guarantees.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.UI.Components.Sorting;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
	[RequireComponent(typeof(MindMapItemAnimations))]
	public class MindMapItem : CachedBehaviour, ISortableByName, ISortableByDate
	{
		public event Action<MindMapItem> OnShareEvent;
		public event Action<MindMapItem> OnSelectedEvent;
		public event Action<MindMapItem> OnDeleteEvent;
		public event Action<MindMapItem> OnEditNameEvent;

		[SerializeField] private TMP_Text _fileNameLabel;
		[SerializeField] private Button _selectButton;
		[SerializeField] private Button _shareButton;
		[SerializeField] private Button _deleteButton;
		[SerializeField] private Button _editNameButton;

		[HideInInspector] public MindMapItemAnimations Animations;

		public MindMapFileInfo MindMapFileInfo { get; private set; }

		protected void Awake()
		{
			Animations = GetComponent<MindMapItemAnimations>();

			_selectButton.onClick.AddListener(OnSelected);
			_shareButton.onClick.AddListener(OnShare);
			_deleteButton.onClick.AddListener(OnDelete);
			_editNameButton.onClick.AddListener(OnEditName);
		}

		public void Setup(MindMapFileInfo fileInfo)
		{
			// Rows come from a pool, so Setup can run again with different file info on a reused
			// item.
			MindMapFileInfo = fileInfo;
			Refresh();
		}

		public void Refresh()
		{
			// The list menu renames a file by changing Name on this same object, then calls
			// Refresh to show the new label.
			_fileNameLabel.text = MindMapFileInfo.Name;
		}

		protected void OnDestroy()
		{
			if (_selectButton != null)
			{
				_selectButton.onClick.RemoveAllListeners();
			}
			
			if (_shareButton != null)
			{
				_shareButton.onClick.RemoveAllListeners();
			}
			
			if (_deleteButton != null)
			{
				_deleteButton.onClick.RemoveAllListeners();
			}
			
			if (_editNameButton != null)
			{
				_editNameButton.onClick.RemoveAllListeners();
			}
		}

		private void OnSelected()
		{
			// Unlike the other actions, selecting a row leaves the options panel as it is.
			OnSelectedEvent?.Invoke(this);
		}

		private void OnShare()
		{
			OnShareEvent?.Invoke(this);
			Animations.HideOptions();
		}

		private void OnDelete()
		{
			OnDeleteEvent?.Invoke(this);
			Animations.HideOptions();
		}

		private void OnEditName()
		{
			OnEditNameEvent?.Invoke(this);
			Animations.HideOptions();
		}

		/// <summary>
		/// These back ISortableByName and ISortableByDate and read the current file info, so Setup
		/// must have run first.
		/// </summary>
		public string Name => MindMapFileInfo.Name;
		public DateTime Date => MindMapFileInfo.LastEditTime;
	}
}
