/*
 * Destroys this object and spawns smashPrefab in its place when a 2D collision's relative speed
 * exceeds smashThreshold.
 */
using UnityEngine;

public class CollisionBreak : MonoBehaviour
{
    public float smashThreshold;
    public GameObject smashPrefab;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.relativeVelocity.magnitude > smashThreshold)
        {
            Instantiate(smashPrefab, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
