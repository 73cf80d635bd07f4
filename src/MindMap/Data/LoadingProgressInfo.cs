/*
 * Tracks progress across a fixed number of equally weighted loading stages, with Progress running
 * from 0 to 1. Every change, failure or cancellation is reported through OnProgressUpdated.
 * Callers start a stage, report its fraction, then mark it completed, which moves on to the next
 * stage.
 */
using Scripts.Localization;
using Scripts.Utils;
using System;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class LoadingProgressInfo
	{
		public event Action<float> OnProgressUpdated;
	
		private int _currentLoadingStageIndex;
		private float _currentStageProgress;
		private string _currentLoadingStageDescription = string.Empty;

		private readonly int _loadingStagesCount;

		public float Progress { get; private set; }
		public string CurrentLoadingStageDescription
		{
			get
			{
				// The description is a format string whose {0} receives the stage percent; for
				// example, 0.42 becomes 42.
				return string.Format(_currentLoadingStageDescription, (int)(_currentStageProgress * 100));
			}
			set
			{
				_currentLoadingStageDescription = value;
			}
		}
		public bool IsLoadingCompleted { get; private set; }
		public bool IsFailed { get; private set; }
		public bool IsCancelled { get; private set; }

		public LoadingProgressInfo(int loadingStagesCount)
		{
			_loadingStagesCount = loadingStagesCount;
		}

		/// <summary>
		/// Example with 3 stages: the first call gives 1/3, the second 2/3, and the third sets 1
		/// and marks loading completed.
		/// </summary>
		public void SetCurrentStageCompleted()
		{
			_currentLoadingStageIndex++;
			_currentStageProgress = 1;
			if (_currentLoadingStageIndex >= _loadingStagesCount)
			{
				Progress = 1;
				IsLoadingCompleted = true;
			}
			else
			{
				Progress = _currentLoadingStageIndex * (1f / _loadingStagesCount);
			}
			OnProgressUpdated?.Invoke(Progress);
		}

		public void StartNewStage(string stageDescription)
		{
			_currentLoadingStageDescription = stageDescription;
			_currentStageProgress = 0;
			OnProgressUpdated?.Invoke(Progress);
		}

		/// <summary>
		/// Example with 4 stages, at stage index 1 with 0.5: 0.25 + 0.125 = 0.375, capped at that
		/// stage's end of 0.5.
		/// </summary>
		public void UpdateStageProgress(float stageProgress)
		{
			_currentStageProgress = stageProgress;
			Progress = _currentLoadingStageIndex * (1f / _loadingStagesCount) + Mathf.Clamp01(stageProgress) / _loadingStagesCount;
			Progress = Mathf.Clamp(Progress, 0, (_currentLoadingStageIndex + 1) * (1f / _loadingStagesCount));
			OnProgressUpdated?.Invoke(Progress);
		}

		public void SetFailed()
		{
			IsFailed = true;
			OnProgressUpdated?.Invoke(Progress);
		}

		public void SetCancelled()
		{
			IsCancelled = true;
			OnProgressUpdated?.Invoke(Progress);
		}

	}
}
