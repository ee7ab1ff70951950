/*
 * A projectile that checks for hits itself each physics step, first with a 0.5-unit ray along its
 * local up axis, then with a linecast over the path since the last step. Any hit on layerMask
 * destroys it, after damaging a Player-tagged collider.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    public float height;
    public float speed;
    public int damage;
    [HideInInspector]
    public Rigidbody2D rb;
    public LayerMask layerMask;

    /// <summary>
    /// Position at the previous physics step, so a target passed between steps is still caught.
    /// </summary>
    private Vector3 lastPos;

    private void Awake()
    {
        lastPos = transform.position;
        rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        RaycastHit2D ray = Physics2D.Raycast(transform.position, transform.rotation * Vector2.up, 0.5f, layerMask);
        if (ray.collider != null)
        {
            if (ray.collider.tag == "Player")
            {
                ray.collider.GetComponent<Player2D>().Damage(damage);
            }
            Destroy(gameObject);
        }
        else
        {
            ray = Physics2D.Linecast(lastPos, transform.position, layerMask);
            if (ray.collider != null)
            {
                if (ray.collider.tag == "Player")
                {
                    ray.collider.GetComponent<Player2D>().Damage(damage);
                }
                Destroy(gameObject);
            }
        }

        Debug.DrawLine(transform.position, transform.position + transform.rotation * Vector2.up * .5f);
        lastPos = transform.position;
    }

    public void Die()
    {
        GetComponent<Animator>().SetTrigger("Die");
    }
}
