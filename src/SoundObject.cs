using System;
using UnityEngine;

/// <summary>
/// One pooled sound: plays a clip through the AudioSource on its object.
/// </summary>
public class SoundObject : MonoBehaviour
{
    /// <summary>
    /// Raised when the sound stops; SoundManager's pool removes its handler when it takes the object back.
    /// </summary>
    public event Action<SoundObject> onStopEvent;
    private AudioSource audioSource;

    public void Play(AudioClip clip, float volume, bool loop)
    {
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.loop = loop;
        audioSource.Play();
    }

    /// <summary>
    /// Stop(false) stops the sound and hands it back through onStopEvent; Stop(true) also destroys it.
    /// </summary>
    public void Stop(bool isDestroy)
    {
        if (audioSource != null)
        {
            audioSource.Stop();
        }
        if (isDestroy)
        {
            Destroy(gameObject);
            return;
        }
        if (onStopEvent != null)
        {
            onStopEvent(this);
        }
    }
}
