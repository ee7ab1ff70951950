/*
 * Snaps the object's position to a grid in LateUpdate, after other scripts have moved it, then
 * adds offset. It also runs in the editor.
 */
using UnityEngine;

/*
Retro pixelated games matching
*/

[ExecuteInEditMode]
public class RoundPos : MonoBehaviour {
    //
	// Variables
	//
	private Vector3 pos;
	public Vector3 offset;
	public Vector3 amount = new Vector3(0.1f, 0.1f, 0.1f);
    
    private void Start(){
		Round(this.transform.position);
	}

	private void LateUpdate() {
		this.transform.position = Round(this.transform.position - offset);
    }

	public Vector3 Round(Vector3 input) {
		// Rounds to the nearest multiple of amount. With amount 0.1, 1.234 becomes 12.34, rounds
		// to 12 and ends as 1.2.
		pos.x = Mathf.Round(input.x * (1f/amount.x)) / (1f/amount.x);
		pos.y = Mathf.Round(input.y * (1f/amount.y)) / (1f/amount.y);
		pos.z = Mathf.Round(input.z * (1f/amount.z)) / (1f/amount.z);
		return pos + offset;
    }
}
