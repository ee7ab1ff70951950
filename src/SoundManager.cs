/*
 * Keeps one persistent music player across scene loads and swaps its clip with a fade out, then a
 * fade back in. UpdateSound must be run through StartCoroutine. It reads and writes the shared
 * soundIndex, so a clip already playing is not restarted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public static SoundManager sound;
    private AudioSource audioSource;
    public int soundIndex;
    public List<AudioClip> clips = new List<AudioClip>();
    public AudioMixer mixer;

    /// <summary>
    /// The first instance survives scene loads. Later copies destroy themselves before fetching an
    /// AudioSource.
    /// </summary>
    private void Awake()
    {
        //Singleton
        if (sound == null)
        {
            sound = this;
            DontDestroyOnLoad(this.gameObject);
        } else if(sound != this){
            Destroy(this.gameObject);
            return;
        }
        audioSource = this.GetComponent<AudioSource>();
    }

    public IEnumerator UpdateSound(int sound)
    {
        //Don't bother fading out and back in if it's the same sound
        if (sound != soundIndex)
        {
            soundIndex = sound;
            float baseVolume = audioSource.volume;
            float volume = baseVolume;
            // Lowers the volume by 0.1 every 0.05 seconds. From 1.0 that takes about 11 steps,
            // roughly 0.55 seconds, ending near zero.
            while (volume > -0.05)
            {
                audioSource.volume = volume;
                yield return new WaitForSeconds(0.05f);
                volume -= 0.1f;
            }
            audioSource.Stop();
            // sound indexes clips directly, so it must be within the list's range.
            audioSource.clip = clips[sound];
            audioSource.Play();
            // Fading in starts from the near-zero volume left by the fade out and climbs back to
            // about baseVolume.
            float volume2 = audioSource.volume;
            while (volume2 < baseVolume + 0.05)
            {
                audioSource.volume = volume2;
                yield return new WaitForSeconds(0.05f);
                volume2 += 0.1f;
            }
        }
    }
}
