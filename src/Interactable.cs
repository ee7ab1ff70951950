/*
 * Holds an interaction event, its sprites and a sound index, with no behavior.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Interactable : MonoBehaviour
{
	public UnityEvent onInteract;
	public List<Sprite> sprites;
	public int sound;
}
