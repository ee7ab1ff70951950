/*
 * Plays impact and scrape feedback for a 2D body, acting only when relative speed is above
 * threshold. OnCollisionEnter2D spawns a hit effect at each contact and plays hitSound.
 * OnCollisionStay2D may spawn slide effects and plays slideSound. A sound starts only when the
 * AudioSource is idle, so the two clips never overlap.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CollisionSound : MonoBehaviour
{
    public float threshold;
    public AudioClip hitSound;
    public AudioClip slideSound;

    public GameObject hitPrefab;
    public GameObject slidePrefab;

    public float slideChance = 0.5f;

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.relativeVelocity.magnitude > threshold)
        {
            foreach (ContactPoint2D contact in collision.contacts)
            {
                // Slide effects appear only against bodies without a Rigidbody2D, with each
                // contact rolling slideChance, and are parented to this object.
                if (collision.collider.GetComponent<Rigidbody2D>() == null && GameManager.Chance(slideChance) && slidePrefab != null)
                    Instantiate(slidePrefab, contact.point, Quaternion.LookRotation(Vector3.forward, contact.normal), transform);
            }
            if (!GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().clip = slideSound;
                GetComponent<AudioSource>().pitch = Random.Range(0.7f, 1.2f);
                // Volume is a random base of 0.7 to 0.9 plus 0.1 per unit of relative speed, so a
                // speed of 3 adds 0.3.
                GetComponent<AudioSource>().volume = Random.Range(0.7f, 0.9f) + collision.relativeVelocity.magnitude * 0.1f;
                GetComponent<AudioSource>().Play();
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.relativeVelocity.magnitude > threshold)
        {
            foreach (ContactPoint2D contact in collision.contacts)
            {
                if (hitPrefab != null)
                    Instantiate(hitPrefab, contact.point, Quaternion.LookRotation(Vector3.forward, contact.normal));
            }
            if (!GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().clip = hitSound;
                GetComponent<AudioSource>().pitch = Random.Range(0.7f, 1.2f);
                GetComponent<AudioSource>().volume = Random.Range(0.7f, 0.9f) + collision.relativeVelocity.magnitude * 0.1f;
                GetComponent<AudioSource>().Play();
            }
        }
    }
}
