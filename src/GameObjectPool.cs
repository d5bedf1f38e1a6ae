using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provides "just-in-time" pooling of GameObjects. 
/// The first time we get a request for a prefab, we will create a pool for it.
/// Optionally can allocate a base number of objects at startup.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
	static GameObjectPool instance;

	[Serializable]
	class StartupPoolData
	{
		public GameObject Prefab;
		public int Amount = 10;
	}

	class PrefabPool
	{
		public GameObject Prefab;
		public Transform Holder;
		public Queue<GameObject> FreeList = new Queue<GameObject>();

		/// <summary>
		/// Each prefab gets its own holder object named after it, so free instances are grouped in
		/// the hierarchy.
		/// </summary>
		public PrefabPool(GameObject prefab)
		{
			Prefab = prefab;
			Holder = new GameObject(prefab.name + " Pool").transform;
		}

		/// <summary>
		/// Allocates additional instances and adds them to holder and free list.
		/// </summary>
		/// <param name="amount">Amount to allocate.</param>
		public void Allocate(int amount)
		{
			for (int i = 0; i < amount; i++)
			{
				var newObj = GameObject.Instantiate(Prefab);
				newObj.transform.SetParent(Holder);
				// New instances start inactive so they stay out of the scene until handed out.
				newObj.SetActive(false);
				FreeList.Enqueue(newObj);
			}
		}

		/// <summary>
		/// Gets an instance from the free list, or makes a new one if none are free.
		/// </summary>
		public GameObject Get()
		{
			if (FreeList.Count == 0)
			{
				// The pool grows by one when empty; it has no upper limit.
				Allocate(1);
			}

			var ret = FreeList.Dequeue();
			ret.SetActive(true);
			return ret;
		}

		/// <summary>
		/// Releases an object back to the pool.
		/// </summary>
		/// <param name="go">The object to release.</param>
		public void Release(GameObject go)
		{
			// Deactivated and reparented first so the object is hidden and back under the holder
			// before it can be handed out again.
			go.SetActive(false);
			go.transform.SetParent(Holder);
			FreeList.Enqueue(go);
		}
	}

	[SerializeField]
	List<StartupPoolData> startupPools = new List<StartupPoolData>();

	Dictionary<GameObject, PrefabPool> poolLookup = new Dictionary<GameObject, PrefabPool>();

	public static GameObjectPool Instance
	{
		get
		{
			// Built lazily: an existing "GameObjectPool" object in the scene is reused, otherwise
			// one is created.
			if (instance == null)
			{
				GameObject poolHolder = GameObject.Find("GameObjectPool");
				if (poolHolder == null)
				{
					poolHolder = new GameObject("GameObjectPool");
					poolHolder.AddComponent<GameObjectPool>();
				}

				instance = poolHolder.GetComponent<GameObjectPool>();
				// Startup pools are allocated on first access to Instance, not in Awake.
				instance.Init();
			}

			return instance;
		}
	}

	void Init()
	{
		foreach (var data in startupPools)
		{
			var pool = CreatePool(data.Prefab);
			pool.Allocate(data.Amount);
		}
	}

	PrefabPool CreatePool(GameObject prefab)
	{
		var ret = new PrefabPool(prefab);
		ret.Holder.SetParent(transform);
		// Pools are keyed by the prefab asset; creating a second pool for the same prefab makes
		// Add throw.
		poolLookup.Add(prefab, ret);
		return ret;
	}

	/// <summary>
	/// Gets a GameObject from the pool for the prefab. If it's the first time this has been asked for, a new pool will be created.
	/// </summary>
	/// <param name="prefab">The prefab to request.</param>
	public GameObject Get(GameObject prefab)
	{
		PrefabPool pool;
		if (!poolLookup.TryGetValue(prefab, out pool))
		{
			pool = CreatePool(prefab);
		}

		GameObject go = pool.Get();

		//Flag as pooled
		GameObjectPooledInstance inst = go.GetComponent<GameObjectPooledInstance>();
		if (inst == null)
		{
			inst = go.AddComponent<GameObjectPooledInstance>();
		}
		// The source prefab is recorded so Release(go) can find the right pool without the caller
		// passing it.
		inst.SourcePrefab = prefab;

		return go;
	}

	public void Release(GameObject go)
	{
		GameObjectPooledInstance inst = go.GetComponent<GameObjectPooledInstance>();
		if (inst != null)
		{
			inst.Release();
		}
		else
		{
			// Objects not handed out by this pool are left as they are.
			Debug.LogError("Tried to release non-pooled gameObject");
		}
	}

	public void Release(GameObject prefab, GameObject go)
	{
		// The object is deactivated even when no pool is found for the prefab.
		go.SetActive(false);

		PrefabPool pool;
		if (!poolLookup.TryGetValue(prefab, out pool))
		{
			Debug.LogError("Tried to release object that has no pool");
			return;
		}

		pool.Release(go);
	}

}
