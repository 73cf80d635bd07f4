/*
 * Moves the shared PasteNodeHint under this object on each enable, resetting its scale and
 * rotation for the new parent, and logs an error when no hint resolves.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
	public class PasteNodeHintPlaceholder : CachedBehaviour
	{
		protected void OnEnable()
		{
			var pasteNodeHint = ServiceLocator.Resolve<PasteNodeHint>();

			if (pasteNodeHint == null)
			{
				Log.Error("PasteNodeHint failed on " + gameObject.name);
				return;
			}
			
			pasteNodeHint.CachedTransform.SetParent(CachedTransform);
			pasteNodeHint.CachedTransform.localScale = Vector3.one;
			pasteNodeHint.CachedTransform.localRotation = Quaternion.identity;
			pasteNodeHint.gameObject.SetActive(true);
		}
	}
}
