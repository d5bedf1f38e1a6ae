/*
 * Spawns rain splash particles at random points over the world map, with at least Frequency
 * seconds between bursts. One particle system is moved to each new point and emits five particles
 * there.
 */
using UnityEngine;

public class RainSplashes : MonoBehaviour
{
    public float Frequency = 0.1f;
    public WorldMap World;
    public ParticleSystem SplashParticles;

    private float lastSplashTime;

    void Update()
    {
        var t = Time.time;
        // At most one splash happens per frame, so if frames are slower than Frequency, splashes
        // come once per frame.
        if (t > this.lastSplashTime + this.Frequency)
        {
            this.CreateSplash();
            this.lastSplashTime = t;
        }
    }

    private void CreateSplash()
    {
        // The random point falls within the map's width and height in world units and is cast to
        // whole units, with y fixed at the map's base height.
        var x = (int)UnityEngine.Random.Range(0f, this.World.MapWidth * this.World.WorldTileSize);
        var z = (int)UnityEngine.Random.Range(0f, this.World.MapHeight * this.World.WorldTileSize);
        var y = 0f;
        var pos = this.World.transform.position + new Vector3(x, y, z);
        this.SplashParticles.transform.position = pos;
        this.SplashParticles.Emit(5);
    }
}
