/*
 * Lazily created singleton. In Awake it instantiates every ParticleSystem prefab in the
 * ParticleEffects resources folder and indexes the copies by prefab name. Emit then fires a chosen
 * effect by name at a position, with a colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
	static ParticleManager instance;
	public static ParticleManager Instance
	{
		get {
			// First access creates a GameObject with this component; AddComponent runs Awake right
			// away, so the systems are loaded before the instance is returned.
			if (instance == null) {
				GameObject go = new GameObject("ParticleManager");
				instance = go.AddComponent<ParticleManager>();
			}
			return instance;
		}
	}

	Dictionary<string,ParticleSystem> particleLookup = new Dictionary<string,ParticleSystem>();

	void Awake()
	{
		ParticleSystem[] systemPrefabs = Resources.LoadAll<ParticleSystem>("ParticleEffects");
		foreach (ParticleSystem system in systemPrefabs) {
			ParticleSystem instance = GameObject.Instantiate(system);
			Debug.Log("AddParticleSystem: " + instance.name);
			// The key is the prefab name rather than the clone's name; two prefabs with the same
			// name make Dictionary.Add throw.
			particleLookup.Add(system.name, instance);
		}
	}

	public ParticleSystem GetSystem(string name)
	{
		// An unknown name throws KeyNotFoundException.
		return particleLookup[name];
	}

	public void Emit(string name, Vector3 pos, int amount, Color color)
	{
		ParticleSystem system = GetSystem(name);

		// Only position and start colour are overridden; every other value comes from the system's
		// own settings.
		ParticleSystem.EmitParams emit = new ParticleSystem.EmitParams();
		emit.position = pos;
		emit.startColor = color;
		system.Emit(emit, amount);
	}
}
