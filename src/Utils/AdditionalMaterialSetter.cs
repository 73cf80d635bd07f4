/*
 * Adds one extra material to every renderer on this object and its children, so that they also
 * draw with it. UpdateMaterials rescans only when the cached renderer list may be out of date,
 * then appends the material to each renderer that lacks it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Utils
{
    [RequireComponent(typeof(Renderer))]
    public class AdditionalMaterialSetter : MonoBehaviour
    {
        [SerializeField]
        private Material _additionalMaterial;

        private Renderer[] _additionalRenderers;
        private Transform _cachedTransform;

        /// <summary>
        /// Rescans when it has never scanned or when this transform's direct children plus itself
        /// outnumber the cached renderers.
        /// </summary>
        private bool ShouldUpdateMaterials => _additionalRenderers == null
                                              || _cachedTransform.childCount + 1 > _additionalRenderers.Length;

        protected void Awake()
        {
            _cachedTransform = transform;
        }

        /// <summary>
        /// The first call works before Awake because the null check short-circuits; later calls
        /// read _cachedTransform, which Awake sets. For example, self plus 3 children with 4
        /// renderers cached is skipped, but a fifth child forces a rescan.
        /// </summary>
        public void UpdateMaterials()
        {
            if (ShouldUpdateMaterials)
            {
                _additionalRenderers = GetComponentsInChildren<Renderer>();
            
                for (int i = 0; i < _additionalRenderers.Length; i++)
                {
                    UpdateMaterial(_additionalRenderers[i]);
                }
            }
        }

        private void UpdateMaterial(Renderer renderer)
        {
            // Checking Contains keeps repeated rescans from adding the material twice; renderers
            // that already have it are not reassigned.
            var itemMaterials = new List<Material>(renderer.sharedMaterials);
            if (!itemMaterials.Contains(_additionalMaterial))
            {
                itemMaterials.Add(_additionalMaterial);
                renderer.sharedMaterials = itemMaterials.ToArray();
            }
        }
    }
}
