using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed set of child AudioSources shared by every one-shot sound in the scene.
/// </summary>
public class AudioSourcePool : MonoBehaviour
{
    public static AudioSourcePool Instance { get; private set; }

    [Header("Pool")]
    [SerializeField] private int poolSize = 16;

    private readonly List<AudioSource> sources = new List<AudioSource>();
    private int nextIndex;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;

        for (int i = 0; i < poolSize; i++)
        {
            var sourceObject = new GameObject("PooledAudioSource " + i);
            sourceObject.transform.SetParent(transform);
            sources.Add(sourceObject.AddComponent<AudioSource>());
        }
    }

    public void PlaySound2D(AudioClip clip, float volume, float pitch)
    {
        var source = GetFreeSource();
        source.spatialBlend = 0f;
        Play(source, clip, volume, pitch);
    }

    public void PlaySoundAtPosition(Vector3 position, AudioClip clip, float volume, float pitch)
    {
        var source = GetFreeSource();
        source.spatialBlend = 1f;
        source.transform.position = position;
        Play(source, clip, volume, pitch);
    }

    /// <summary>
    /// With a source collider the sound is also a noise enemies can hear, its volume being its
    /// loudness. The clip picked differs from the last one (index) whenever there is a choice.
    /// </summary>
    public void PlayRandomSoundAtPos(ref List<AudioClip> clips, ref int index, Vector3 position, float volume, float pitchRandomness, float pitch = 1f, Collider source = null)
    {
        if (source != null)
        {
            StealthEventSystem.Instance.OnAudibleEvent.Invoke(source, position, volume);
        }

        if (clips == null || clips.Count == 0)
        {
            return;
        }

        int newIndex = 0;
        if (clips.Count > 1)
        {
            // Drawing from one fewer and skipping the last index keeps every other clip equally
            // likely.
            newIndex = Random.Range(0, clips.Count - 1);
            if (newIndex >= index)
            {
                newIndex++;
            }
        }
        index = newIndex;

        PlaySoundAtPosition(position, clips[index], volume, pitch + Random.Range(-pitchRandomness, pitchRandomness));
    }

    /// <summary>
    /// The first source not playing, else the next one in turn, cutting its sound off.
    /// </summary>
    private AudioSource GetFreeSource()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (!sources[i].isPlaying)
            {
                return sources[i];
            }
        }

        var source = sources[nextIndex];
        nextIndex = (nextIndex + 1) % sources.Count;
        return source;
    }

    private void Play(AudioSource source, AudioClip clip, float volume, float pitch)
    {
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }
}
