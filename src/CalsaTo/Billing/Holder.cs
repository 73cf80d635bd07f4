/*
 * A ScriptableObject asset, created from the editor's asset menu and saved in binary form, that
 * holds two keys entered in the inspector and exposes them through read-only properties.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Scripts.CalsaTo.Billing
{
    [CreateAssetMenu(fileName = "KeysHolder", menuName = "Scriptable Objects/Keys Holder", order = 1)]
    [PreferBinarySerialization]
    public class Holder : ScriptableObject
    {
        [SerializeField] private string _googlePlayPublicKey;
        [SerializeField] private string _youtubeApiKey;

        public string GooglePlayPublicKey { get { return _googlePlayPublicKey; } }
        public string YoutubeApiKey { get { return _youtubeApiKey; } }
    }
}
