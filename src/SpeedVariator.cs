/*
 * Sets a named Animator float once at start to a random value between min and max. This lets
 * copies of the same object animate differently.
 */
using UnityEngine;

public class SpeedVariator : MonoBehaviour
{
    public float min, max;
    public string parameter;
    
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Animator>().SetFloat(parameter, Random.Range(min, max));
    }
}
