/*
 * Moves its object each frame to the mouse's world point, one unit in front of the main camera,
 * after scaling the screen coordinates by multiplier.
 */
using UnityEngine;

public class MousePos : MonoBehaviour
{
    public float multiplier;

    void Start()
    {
    }
    void Update()
    {
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x*multiplier, Input.mousePosition.y * multiplier, 1));
    }
}
