/*
 * Moves the player: each frame the Rigidbody2D gets the horizontal velocity of the Horizontal axis
 * times speed and the difficulty's player speed, halved while aiming when aiming slows the player.
 * crawling is set while the Vertical axis is below 0; while standing the player faces the way it walks.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class CharacterController2D : MonoBehaviour
{
    public bool crawling;
    public float speed = 8f;

    private Rigidbody2D rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        crawling = Input.GetAxis("Vertical") < 0f;
        float velocity = Input.GetAxis("Horizontal") * speed * GameManager.control.difficulty.playerSpeedMultiplier;
        if (GetComponent<Player2D>().aiming && GameManager.control.difficulty.aimingSlowsPlayer)
        {
            velocity *= 0.5f;
        }
        rb.velocity = new Vector2(velocity, rb.velocity.y);

        if (!crawling && velocity != 0f)
        {
            Vector3 localScale = transform.localScale;
            localScale.x = (velocity < 0f) ? -1f : 1f;
            transform.localScale = localScale;
        }
    }
}
