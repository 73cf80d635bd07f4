/*
 * Keeps a bounded undo/redo history of mind-map commands. Execute runs a command, inserts it after
 * the current position, drops any redo tail and trims the oldest entry once the pool size is
 * exceeded. Undo and Redo move the current index back and forward through the list, and each
 * operation raises its own event.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Commands
{
	public class MindMapCommander : MonoBehaviour
	{
		[SerializeField]
		private bool _enableLog = false;
		[SerializeField]
		private int _commandsPoolSize = 16;

		private readonly List<MindMapCommand> _commandsPool = new List<MindMapCommand>();
		/// <summary>
		/// Index of the last applied command; -1 means nothing is left to undo, and entries after
		/// it can be redone.
		/// </summary>
		private int _currentCommandIndex = -1;

		public event Action<MindMapCommand> OnCommandExecutedAction;
		public event Action<MindMapCommand> OnCommandUndoAction;
		public event Action<MindMapCommand> OnCommandRedoAction;


		public bool CanUndo => _currentCommandIndex > -1 && _currentCommandIndex < _commandsPool.Count;
		public bool CanRedo => _currentCommandIndex < _commandsPool.Count - 1;


		public void Undo()
		{
			if( !CanUndo )
				return;

			// Post-decrement: undo the command at the index, then move the index before it.
			var command = _commandsPool[_currentCommandIndex--];
			command.Undo();

			OnCommandUndoAction?.Invoke( command );

			if( _enableLog )
				Log.Message( "Undo: " + command.GetType().Name );
		}


		public void Redo()
		{
			if( !CanRedo )
				return;

			var command = _commandsPool[++_currentCommandIndex];
			command.Redo();

			OnCommandRedoAction?.Invoke( command );

			if( _enableLog )
				Log.Message( "Redo: " + command.GetType().Name );
		}


		public void Clear()
		{
			_commandsPool.Clear();
			_currentCommandIndex = -1;
		}


		public void Execute( MindMapCommand command )
		{
			if( _enableLog )
				Log.Message( "Execute: " + command.GetType().Name );

			command.Do();
			// Example: with three commands and the index at 0 after two undos, the new command
			// goes in at 1, and the two old ones slide to 2 and 3 and are cut just below.
			_commandsPool.Insert( ++_currentCommandIndex, command );

			if( _currentCommandIndex + 1 < _commandsPool.Count )
			{
				_commandsPool.RemoveRange( _currentCommandIndex + 1, _commandsPool.Count - _currentCommandIndex - 1 );
			}

			// Dropping the oldest entry shifts every index down, so the current index is
			// decremented to keep pointing at the same command.
			if( _commandsPool.Count > _commandsPoolSize )
			{
				_commandsPool.RemoveAt( 0 );
				_currentCommandIndex--;
			}

			OnCommandExecutedAction?.Invoke( command );
		}

		protected void OnDestroy()
		{
			OnCommandExecutedAction = null;
		}
	}
}
