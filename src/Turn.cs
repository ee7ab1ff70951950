/*
 * Sets the z rotation from elapsed time plus the saved player time, rounded to whole seconds and
 * multiplied by speed. For example, speed 90 at 2.4 seconds gives 180 degrees.
 */
using UnityEngine;

public class Turn : MonoBehaviour
{
    public float speed = 1f;

    private void Update()
    {
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Round(Time.time + GameManager.control.saveData.player.time)*speed);
    }
}
