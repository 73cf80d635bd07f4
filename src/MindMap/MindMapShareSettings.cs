/*
 * Inspector-set share options for one file format: MIME type, display name, description, ordering
 * and message templates. Each message getter looks up every configured key through the
 * localization manager and passes the results to string.Format by position, so key i fills {i}.
 * For example, keys ["a","b"] fill {0} and {1}.
 */
using System;
using Scripts.Localization;
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts.MindMap
{
	[Serializable]
	public class MindMapShareSettings
	{
		public FileFormat format;
		public string MimeType;
		public string name;
		[TextArea]
		public string description;
		public int OrderId;
		[Header("Share Settings")]
		[Tooltip("Use {0} for Mind Map Name")]
		public string ShareMessageSubject;
		[TextArea]
		[SerializeField]
		string ShareMessageText;
		[SerializeField]
		string[] _shareMessageTextParamsKeys;
		[TextArea]
		[SerializeField]
		string ShareMessageHtmlText;
		[SerializeField]
		string[] _shareMessageHtmlTextParamsKeys;

		public string GetShareMessageText(LocalizationManager localizationManager)
		{
			object[] textParams = new object[_shareMessageTextParamsKeys.Length];
			for(int i=0; i < _shareMessageTextParamsKeys.Length; i++)
			{
				textParams[i] = localizationManager[_shareMessageTextParamsKeys[i]];
			}

			// A placeholder index at or beyond the number of keys makes string.Format throw
			// FormatException.
			return string.Format(ShareMessageText, textParams);
		}

		public string GetShareMessageHtmlText(LocalizationManager localizationManager)
		{
			object[] textParams = new object[_shareMessageHtmlTextParamsKeys.Length];
			for (int i = 0; i < _shareMessageHtmlTextParamsKeys.Length; i++)
			{
				textParams[i] = localizationManager[_shareMessageHtmlTextParamsKeys[i]];
			}

			return string.Format(ShareMessageHtmlText, textParams);
		}
	}
}
