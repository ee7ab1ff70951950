/*
 * Holds a music clip index and an audio mixer snapshot, with no logic here.
 */
using UnityEngine.Audio;
using UnityEngine;

public class SoundArea : MonoBehaviour
{
    public int clipIndex = 0;
    public AudioMixerSnapshot snapshot;
}
