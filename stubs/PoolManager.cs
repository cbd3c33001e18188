// Stand-in for the PoolManager package (PathologicalGames): named pools that reuse despawned instances of a prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        private readonly Dictionary<Transform, GameObject> prefabs = new Dictionary<Transform, GameObject>();
        private readonly List<Transform> despawned = new List<Transform>();

        private void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        /// <summary>Reuses a despawned instance of the prefab before it instantiates a new one.</summary>
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = despawned.Find(t => t && prefabs[t] == prefab);
            if (instance == null)
            {
                instance = Instantiate(prefab, pos, rot).transform;
                instance.SetParent(transform);
                prefabs[instance] = prefab;
            }
            despawned.Remove(instance);
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }
}
