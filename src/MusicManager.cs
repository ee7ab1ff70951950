/*
 * Keeps one persistent player that plays a random track, waits for its length and then picks
 * again, so a track can repeat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class MusicManager : MonoBehaviour
{
    public static MusicManager music;

    AudioSource audioSource;

    public List<AudioClip> tracks = new List<AudioClip>();

    void Awake()
    {
        if (music == null)
        {
            music = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (music != this)
        {
            Destroy(gameObject);
            return;
        }
        // Uses the second AudioSource on the object, so at least two must exist.
        audioSource = gameObject.GetComponents<AudioSource>()[1];

    }
    void Start()
    {
        if(tracks.Count > 0)
        {
            ChooseSong();
        }
    }
    void Update()
    {
       
    }

    void ChooseSong()
    {
        audioSource.clip = tracks[Random.Range(0, tracks.Count)];
        audioSource.Play();
        StartCoroutine(Song());
    }
    IEnumerator Song()
    {
        // WaitForSeconds uses scaled time, so slow motion delays the next pick past the clip's
        // end.
        yield return new WaitForSeconds(audioSource.clip.length);
        ChooseSong();

    }
}
