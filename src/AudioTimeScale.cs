/*
 * Keeps every AudioSource's pitch equal to Time.timeScale, so half game speed plays sound at half
 * speed.
 */
using UnityEngine;

public class AudioTimeScale : MonoBehaviour
{
    AudioSource[] audioSources;

    void Start()
    {
        audioSources = GetComponents<AudioSource>();
    }

    void Update()
    {
        foreach(AudioSource source in audioSources)
            if(Time.timeScale != source.pitch)
                source.pitch = Time.timeScale;
    }
}
