/*
 * Steps the main texture's tiling scale through multiples of (x, y) at framesPerSecond, stopping
 * once the step count reaches x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class TextureScaleChange : MonoBehaviour
{
	//
	// Variables
	//
	public float framesPerSecond = 10;

	public float x = 1f;
	public float y = 1f;

	//
	// Unity Methods
	//
	void Start(){
		StartCoroutine(UpdateTiling());
	}

	
	/// <summary>
	/// Updates the tiling.
	/// Least efficient way of doing this
	/// </summary>
	/// <returns>The tiling.</returns>
	private IEnumerator UpdateTiling(){
		int i = 0;
		// With x = 3 and y = 2 the scales are (0,0), (3,2) and (6,4). With x = 1 only (0,0) is
		// applied.
		while(i < x){
			Vector2 tileOffset = new Vector2(i*x, i*y);
			GetComponent<Renderer>().material.SetTextureScale("_MainTex", tileOffset);
			yield return new WaitForSeconds(1/framesPerSecond);
			i++;
		}
	}
}
