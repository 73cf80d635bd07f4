/*
 * Exposes feedback settings entered in the Unity inspector as read-only properties, and reports
 * its own runtime type as its service type.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class AppConfig : MonoBehaviour, IService
	{
		[Header( "Feedback" )]
		[SerializeField] private string _feedbackMail;
		[SerializeField] private string _feedbackSubject;
		[SerializeField] private string _feedbackText;

		public Type ServiceType => GetType();

		public string FeedbackMail => _feedbackMail;
		public string FeedbackSubject => _feedbackSubject;
		public string FeedbackText => _feedbackText;
		
	}
}
