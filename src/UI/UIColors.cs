/*
 * Holds the tag item colors set in the editor and exposes them read-only.
 */
using UnityEngine;

namespace Scripts.UI
{
    [CreateAssetMenu(fileName = "UIColors", menuName = "Scriptable Objects/UIColors", order = 0)]
    public class UIColors : ScriptableObject
    {
        [Header("Tag Item"), SerializeField]
        private Color _tagItemNormal;
        [SerializeField]
        private Color _tagItemSelected;
        public Color TagItemNormal => _tagItemNormal;
        public Color TagItemSelected => _tagItemSelected;
    }
}
