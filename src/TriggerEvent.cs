/*
 * Runs UnityEvents and optional sounds when colliders enter or leave this object's trigger. Enter
 * handling can be delayed. Exit handling can switch the collider off so the zone fires only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CircleCollider2D))]
public class TriggerEvent : MonoBehaviour
{
    [Header("Trigger")]
    public float delay;
    public bool disableOnExit = true;
    public UnityEvent onEnter;
    public UnityEvent onExit;
    public bool collideWithTriggers;
    public bool onlyCollideWithPlayer = true;

    [Header("Sound")]
    public bool playSoundOnTrigger;
    AudioSource audio;
    public float enterVolume;
    public float exitVolume;
    public float enterPitch;
    public float exitPitch;

    private void Awake()
    {
        audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Returning IEnumerator lets Unity run this as a coroutine, so the delay can be awaited.
    /// </summary>
    private IEnumerator OnTriggerEnter2D(Collider2D collision)
    {       
        // By default only objects tagged Player count. Clearing onlyCollideWithPlayer accepts any
        // collider.
        if (collision.tag == "Player" || !onlyCollideWithPlayer)
        {          
            // Other trigger colliders are ignored unless collideWithTriggers is set.
            if (!collideWithTriggers && collision.isTrigger)
                yield break;

            yield return new WaitForSeconds(delay);

            Debug.Log(collision.name + " Entered a trigger.");

            if(playSoundOnTrigger)
            {
                // An AudioSource must be on this object when playSoundOnTrigger is set, because
                // Awake looks it up here.
                audio.volume = enterVolume;
                audio.pitch = enterPitch;
                audio.Play();
            }

            onEnter.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Exit has no delay, so it can run before a delayed enter finishes.
        if (collision.tag == "Player" || !onlyCollideWithPlayer)
        {           
            if (!collideWithTriggers && collision.isTrigger)
                return;

            if (playSoundOnTrigger)
            {
                audio.volume = exitVolume;
                audio.pitch = exitPitch;
                audio.Play();
            }

            onExit.Invoke();

            // Turning the collider off stops further enter and exit callbacks.
            if(disableOnExit)
                GetComponent<Collider2D>().enabled = false;
        }
    }
}
