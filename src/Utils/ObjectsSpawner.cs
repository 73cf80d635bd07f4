/*
 * Scatters objectsCount copies of a prefab at random points within spawnRadius of this object's
 * position. This runs once on Start and again whenever Spawn is chosen from the component's
 * context menu.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public class ObjectsSpawner : MonoBehaviour
    {
        [SerializeField]
        private float spawnRadius;

        [SerializeField]
        private int objectsCount;

        [SerializeField]
        private GameObject prefab;

        private void Start()
        {
            Spawn();
        }

        [ContextMenu("Spawn")]
        private void Spawn()
        {
            for (var i = 0; i < objectsCount; i++)
            {
                var obj = Instantiate(prefab);
                obj.transform.position = transform.position + (Random.insideUnitSphere * spawnRadius);
            }
        }
    }
}
