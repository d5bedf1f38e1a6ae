/*
 * An asset describing one sound by its Resources path, with a volume scale and a minimum replay
 * interval. It loads the clip and hands it to the shared AudioManager as an effect or as music.
 */
using System.Collections;
using DalnoNor.Framework;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundResource")]
public class SoundResource : ScriptableObject {
    public string Path;
    [Range(0f, 2f)]
    public float VolumeScale = 1f;
    [Tooltip("The minimum amount of time to pass between playing this sound again")]
    public float MinInterval = 0.1f;

    public IEnumerator LoadAsync() {
        // This only waits for the load to finish; the request's result is not stored here, and
        // Play loads the clip again by path.
        ResourceRequest request = Resources.LoadAsync<AudioClip> (Path);
        yield return request;
    }

    public void Play() {
        AudioClip clip = Resources.Load<AudioClip>(Path);
        if (clip == null) {
            Debug.LogError("Could not load AudioClip at path: " + Path, this);
        }
        AudioManager.Instance.PlayClip(clip, this);
    }

    public void PlayAsMusic() {
        AudioClip clip = Resources.Load<AudioClip>(Path);

        AudioManager.Instance.SetMusic(clip);
    }
}
