// Stand-in for the QuickPool object-pooling plug-in: named pools of reusable GameObjects, filled by factories the host registers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
	public static class ObjectsPool
	{
		sealed class Pool
		{
			public readonly string name;
			public Func<GameObject> create;
			public readonly List<GameObject> despawned = new List<GameObject>();
			// The pose a new instance has, used when Spawn is given no position or rotation.
			public bool hasPrefabPose;
			public Vector3 prefabPosition;
			public Quaternion prefabRotation;

			public Pool(string name, Func<GameObject> create)
			{
				this.name = name;
				this.create = create;
			}
		}

		static readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
		static readonly Dictionary<GameObject, Pool> owners = new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);

		/// <summary>
		/// Host API: declares the pool <paramref name="poolName"/>, whose new instances <paramref name="create"/> makes.
		/// A factory that returns its object inactive has it woken by Spawn after it is put in place.
		/// </summary>
		public static void Register(string poolName, Func<GameObject> create)
		{
			if (poolName == null) throw new ArgumentNullException(nameof(poolName));
			if (create == null) throw new ArgumentNullException(nameof(create));
			Pool pool;
			if (pools.TryGetValue(poolName, out pool))
				pool.create = create;
			else
				pools.Add(poolName, new Pool(poolName, create));
		}

		/// <summary>Host API: forgets every pool and every instance.</summary>
		public static void Clear()
		{
			pools.Clear();
			owners.Clear();
		}

		public static GameObject Spawn(string name)
		{
			return Spawn(name, false, Vector3.zero, false, Quaternion.identity);
		}

		public static GameObject Spawn(string name, Vector3 position)
		{
			return Spawn(name, true, position, false, Quaternion.identity);
		}

		public static GameObject Spawn(string name, Vector3 position, Quaternion rotation)
		{
			return Spawn(name, true, position, true, rotation);
		}

		public static GameObject Spawn(GameObject prefab)
		{
			return Spawn(PrefabName(prefab), false, Vector3.zero, false, Quaternion.identity);
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position)
		{
			return Spawn(PrefabName(prefab), true, position, false, Quaternion.identity);
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			return Spawn(PrefabName(prefab), true, position, true, rotation);
		}

		/// <summary>Deactivates the object, detaches it from its parent and returns it to its pool.</summary>
		public static void Despawn(GameObject obj)
		{
			if (obj == null)
				return;
			obj.SetActive(false);
			if (obj == null)
				return; // destroyed by its own OnDisable
			obj.transform.SetParent(null);
			Pool pool;
			if (owners.TryGetValue(obj, out pool) && !pool.despawned.Contains(obj))
				pool.despawned.Add(obj);
		}

		static string PrefabName(GameObject prefab)
		{
			return prefab == null ? null : prefab.name;
		}

		static GameObject Spawn(string name, bool setPosition, Vector3 position, bool setRotation, Quaternion rotation)
		{
			Pool pool;
			if (name == null || !pools.TryGetValue(name, out pool))
			{
				Debug.Log("QuickPool: error: there is no pool named '" + name + "'");
				return null;
			}

			GameObject obj = TakeDespawned(pool);
			if (obj == null)
			{
				obj = pool.create();
				if (obj == null)
				{
					Debug.Log("QuickPool: error: the pool '" + name + "' made no object");
					return null;
				}
				owners[obj] = pool;
				if (!pool.hasPrefabPose)
				{
					pool.hasPrefabPose = true;
					pool.prefabPosition = obj.transform.position;
					pool.prefabRotation = obj.transform.rotation;
				}
			}

			if (obj.transform.parent != null)
				obj.transform.SetParent(null);
			obj.transform.position = setPosition ? position : pool.prefabPosition;
			obj.transform.rotation = setRotation ? rotation : pool.prefabRotation;
			obj.SetActive(true);
			return obj;
		}

		/// <summary>A despawned instance of the pool that still lives and is still inactive; destroyed ones are dropped.</summary>
		static GameObject TakeDespawned(Pool pool)
		{
			while (pool.despawned.Count > 0)
			{
				int last = pool.despawned.Count - 1;
				GameObject obj = pool.despawned[last];
				pool.despawned.RemoveAt(last);
				if (obj == null)
				{
					owners.Remove(obj);
					continue;
				}
				if (obj.activeSelf)
					continue; // taken back into use by other means
				return obj;
			}
			PruneDestroyed();
			return null;
		}

		static void PruneDestroyed()
		{
			List<GameObject> dead = null;
			foreach (GameObject obj in owners.Keys)
			{
				if (obj == null)
					(dead ?? (dead = new List<GameObject>())).Add(obj);
			}
			if (dead != null)
				foreach (GameObject obj in dead)
					owners.Remove(obj);
		}
	}
}
