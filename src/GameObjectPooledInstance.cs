using UnityEngine;

/// <summary>
/// Implements a flag on an instance that it is a GameObjectPooled instance.
/// </summary>
public class GameObjectPooledInstance : MonoBehaviour
{
	public GameObject SourcePrefab;

	/// <summary>
	/// Returns this object to the pool of the prefab it was taken from.
	/// </summary>
	public void Release()
	{
		GameObjectPool.Instance.Release(SourcePrefab, gameObject);
	}
}
