/*
 * Moves with a player's shot and detects impacts itself on each physics step. It first casts a 0.1
 * unit ray ahead and otherwise linecasts over the distance travelled since the last step, so fast
 * bullets still register hits. Each impact goes through CheckCollisions, which pushes rigidbodies,
 * spawns effects and routes damage by tag using the player's current gun stats. After a hit the
 * bullet may pierce on a chance roll, up to the gun's maxContinues; otherwise it hides itself and
 * is destroyed a second later.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    Player2D player;

    Vector3 lastPos;

    public GameObject hitPrefab;
    // Start is called before the first frame update
    void Start()
    {
        // Caches the player and the starting position; the first linecast spans from here.
        player = GameManager.control.player.GetComponent<Player2D>();
        lastPos = transform.position;
    }

    /// <summary>
    /// Number of pierces so far, shared by both hit paths and compared with the gun's maxContinues.
    /// </summary>
    int continues = 0;

    void FixedUpdate()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.forward, 0.1f, player.layerMask);
        Debug.DrawRay(transform.position, transform.forward * 0.1f, Color.white);
        if (hit.collider != null)
        {
            CheckCollisions(hit);

            // Piercing needs both a successful roll on continueChance and a count below
            // maxContinues, so with maxContinues 2 a bullet makes at most three hits.
            if (GameManager.Chance(player.gun.continueChance) && continues < player.gun.maxContinues)
            {
                continues++;
            }
            else
            {
                GetComponent<SpriteRenderer>().color = Color.clear;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                GetComponent<Rigidbody2D>().gravityScale = 0;

                // The object lingers for a second, invisible and stopped, while this component is
                // removed at once so no further hits are checked; return skips updating lastPos.
                Destroy(gameObject, 1f);
                Destroy(this);
                return;
            }
        }
        else
        {
            hit = Physics2D.Linecast(lastPos, transform.position, player.layerMask);
            Debug.DrawLine(lastPos, transform.position, Color.white);

            if (hit.collider != null)
            {
                CheckCollisions(hit);

                if (GameManager.Chance(player.gun.continueChance) && continues < player.gun.maxContinues)
                {
                    continues++;
                }
                else
                {
                    GetComponent<SpriteRenderer>().color = Color.clear;
                    GetComponent<TrailRenderer>().minVertexDistance = 10;
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    GetComponent<Rigidbody2D>().gravityScale = 0;

                    Destroy(gameObject, 1f);
                    Destroy(this);
                    return;
                }
            }
        }

        lastPos = transform.position;
    }

    private void CheckCollisions(RaycastHit2D hit)
    {
        if (hit.collider.GetComponent<Rigidbody2D>() != null)
        {
            // Pushes the struck body, using the bullet's velocity as a force applied at the impact
            // point.
            hit.collider.GetComponent<Rigidbody2D>().AddForceAtPosition(GetComponent<Rigidbody2D>().velocity, hit.point);
        }
        Instantiate(player.hitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));
        // Snaps the bullet to the impact, so if it pierces, lastPos and the next linecast start
        // from there.
        transform.position = hit.point;
        if (hitPrefab != null)
            Instantiate(hitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));
        Debug.DrawLine(player.shot.transform.position, hit.point, Color.green, 2);
        if (hit.collider.tag == "Enemy")
        {
            hit.collider.GetComponent<Enemy>().Damage(player.gun.damage);
            Instantiate(player.enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));
        }
        else if (hit.collider.tag == "Boss")
        {
            // Bosses and Destroyable objects take 1.25 times gun damage, truncated to an int, so
            // 10 becomes 12.
            hit.collider.GetComponent<Boss>().Damage((int)(player.gun.damage * 1.25f));
            Instantiate(player.enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));
        }
        else if (hit.collider.tag == "DeadBoss")
        {
            hit.collider.GetComponent<DeadBoss>()._Die();
            Instantiate(player.enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));
        }
        else if (hit.collider.tag == "EnemyBullet")
        {
            hit.collider.GetComponent<EnemyBullet>().Die();
        }
        else if (hit.collider.tag == "Destroyable")
        {
            hit.collider.GetComponent<Destroyable>().Damage((int)(player.gun.damage * 1.25f));
        }
        else if (hit.collider.tag == "Head")
        {
            Instantiate(player.enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));
            // Head colliders are children of the creature. An Enemy parent is tried first, and any
            // other parent is treated as a Boss; damage is gun damage times that parent's
            // headshotMultiplier.
            if (hit.collider.transform.parent.GetComponent<Enemy>() != null)
            {
                Debug.Log("Headshot Enemy");
                hit.collider.gameObject.transform.parent.GetComponent<Enemy>().Damage(player.gun.damage * hit.collider.gameObject.transform.parent.GetComponent<Enemy>().headshotMultiplier);
                hit.collider.gameObject.transform.parent.GetComponent<Enemy>().PlaySound(hit.collider.gameObject.transform.parent.GetComponent<Enemy>().headShotSound);
            }
            else
            {
                Debug.Log("Headshot Boss");
                hit.collider.gameObject.transform.parent.GetComponent<Boss>().Damage(player.gun.damage * hit.collider.gameObject.transform.parent.GetComponent<Boss>().headshotMultiplier);
                hit.collider.gameObject.transform.parent.GetComponent<Boss>().PlaySound(hit.collider.gameObject.transform.parent.GetComponent<Boss>().headShotSound);
            }
        }
    }
}
