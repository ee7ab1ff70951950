/*
 * Marks an object with a public integer id and holds nothing else.
 */
using UnityEngine;

public class FootstepSoundOverride : MonoBehaviour {
	public int id;
}
