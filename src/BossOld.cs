/*
 * Drives a 2D boss that moves toward the player and fires hitscan laser patterns from a child
 * laser object. Start begins an Idle loop that polls every half second until the player is within
 * detectionRange. At that point Idle freezes the laser's aim by clearing look and sets the
 * Attacking animator flag. Fire picks a random AttackOld pattern and casts rays that damage the
 * player or objects tagged BossHealer, spawning a beam visual for each ray. When Fire ends, it
 * restores aiming, restarts Idle with a random delay and clears the flag. Damage and Save read and
 * write the shared health value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(HealthBar))]
public class BossOld : MonoBehaviour
{
    /// <summary>
    /// Spawned once per ray as a visual; its LineRenderer is stretched from the laser to the impact
    /// point, or to a point 10 units along the ray.
    /// </summary>
    public GameObject laserBeamPrefab;

    /// <summary>
    /// Child object whose position is the origin of every ray and whose rotation is both the aim
    /// and the running state of the sweeping patterns.
    /// </summary>
    public GameObject laser;

    Animator anim;
    public float speed;

    public float detectionRange;
    public LayerMask layerMask;

    public float rotationSpeed = 45f;
    public int health;

    public int damage = 20;

    public List<AttackOld> attacks = new List<AttackOld>();

    public List<GameObject> destroyPrefab;

    public int id;

    /// <summary>
    /// One BossData instance per boss, filled in and appended to the save list by Save.
    /// </summary>
    BossData data = new BossData();

    /// <summary>
    /// True while Update keeps the laser pointed at the player; Idle clears it before an attack and
    /// Fire sets it again at its end, so the aim holds still while the attack state is active.
    /// </summary>
    private bool look = true;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        StartCoroutine(Idle(0.5f));
    }

    /// <summary>
    /// Copies position, the raw quaternion components, id and health into data and appends it to
    /// the global save list; each call appends another entry.
    /// </summary>
    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        data.id = id;
        data.health = health;
        GameManager.control.saveData.bosses.Add(data);
    }

    void Update()
    {
        Transform target = GameManager.control.player.transform;
        if (look)
        {
            // atan2 of dy and dx gives the angle in all four quadrants, so a player straight below
            // the laser gives -PI/2, which is -90 degrees after conversion.
            float AngleRad = Mathf.Atan2(target.transform.position.y - laser.transform.position.y, target.transform.position.x - laser.transform.position.x);
            float AngleDeg = (180 / Mathf.PI) * AngleRad;
            laser.transform.rotation = (Quaternion.Euler(0, 0, AngleDeg));
        }
        // Within range, velocity is the offset to the player times speed, so it grows with
        // distance: boss at (0,0), player at (3,4) and speed 2 give a velocity of (6,8). Outside
        // range the previous velocity is left as it is.
        if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) < detectionRange)
        {
            Vector2 targetPos = new Vector2((transform.position.x - GameManager.control.player.transform.position.x) * speed, (transform.position.y - GameManager.control.player.transform.position.y) * speed);
            GetComponent<Rigidbody2D>().velocity = -targetPos;
        }
        // Mirrors the sprite by the sign of horizontal velocity; an x velocity of exactly zero
        // keeps the last facing.
        if (GetComponent<Rigidbody2D>().velocity.x < 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (GetComponent<Rigidbody2D>().velocity.x > 0)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    IEnumerator Fire()
    {
        // Random.Range with int bounds excludes the upper bound, so every entry can be chosen; the
        // list needs at least one attack for the index to be valid.
        AttackOld cr = attacks[Random.Range(0, attacks.Count)];
        // Only type 0 has patterns here; any other type goes straight to the logging and the
        // restart of Idle below.
        if (cr.type == 0)
        {
            if (cr.id == 0)
            {
                //shoots
                for (int i = 0; i < cr.amount; i++)
                {
                    var R = laser.transform.rotation;
                    // Shifts the z component of the aim quaternion by up to spread * 0.01 either
                    // way, so each of the amount rays takes a slightly different direction; spread
                    // 0 makes all rays identical.
                    R.z = laser.transform.rotation.z + Random.Range(cr.spread * -0.01f, cr.spread * 0.01f);
                    RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, R * Vector2.right, Mathf.Infinity, layerMask);

                    if (hit.collider != null)
                    {
                        if (hit.collider.tag == "Player")
                        {
                            // Damage is the boss's base times the attack's multiplier, e.g. 20 * 3
                            // = 60 for each ray that hits.
                            hit.collider.GetComponent<Player2D>().Damage(damage * cr.damage);
                        }
                        else if (hit.collider.tag == "BossHealer")
                        {
                            hit.collider.GetComponent<Destroyable>().Damage(damage * cr.damage);
                        }
                        GameObject beam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);
                        beam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        beam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                    }
                    else
                    {
                        GameObject beam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);
                        beam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        // A miss is drawn as a beam 10 units long along the ray direction.
                        beam.GetComponent<LineRenderer>().SetPosition(1, laser.transform.position + R * Vector2.right * 10);
                    }
                }
            }
            else if (cr.id == 1)
            {
                //360
                float start = laser.transform.rotation.eulerAngles.z;
                // Sweeps the laser through amount full turns in steps of 12 * spread degrees, one
                // ray per step: amount 1 and spread 1 give 30 rays, 0.05 * delay seconds apart.
                // spread must be positive for the angle to advance. Each ray uses the rotation set
                // at the end of the previous step, so the first ray fires along the starting aim.
                for (float angle = 0f; angle < 360 * cr.amount; angle += (12 * cr.spread))
                {
                    var R = laser.transform.rotation;

                    RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, R * Vector2.right, Mathf.Infinity, layerMask);
                    if (hit.collider != null)
                    {
                        if (hit.collider.tag == "Player")
                        {
                            // Integer division halves the per-ray damage in the sweeping patterns:
                            // 20 * 3 / 2 = 30, and 20 * 1 / 2 = 10.
                            hit.collider.GetComponent<Player2D>().Damage(damage * cr.damage / 2);
                        }
                        else if (hit.collider.tag == "BossHealer")
                        {
                            hit.collider.GetComponent<Destroyable>().Damage(damage * cr.damage / 2);
                        }
                        GameObject beam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);
                        beam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        beam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                    }
                    else
                    {
                        GameObject beam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);
                        beam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        beam.GetComponent<LineRenderer>().SetPosition(1, laser.transform.position + R * Vector2.right * 10);
                    }
                    laser.transform.rotation = Quaternion.Euler(0, 0, angle + start);
                    yield return new WaitForSeconds(0.05f * cr.delay);
                }
            }
            else if (cr.id == 2)
            {
                //360 x4
                float start = laser.transform.rotation.eulerAngles.z;
                for (float angle = 0f; angle < 360 * cr.amount; angle += (12 * cr.spread))
                {
                    // Fires several rays per step, 90 * spread degrees apart. With spread 1 the
                    // offsets are 0, 90, 180 and 270, so four arms rotate together, and the wait
                    // below comes only after the whole group.
                    for (float i = 0f; i < 360; i += 90 * cr.spread)
                    {
                        var R = laser.transform.rotation;
                        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, R * Vector2.right, Mathf.Infinity, layerMask);
                        if (hit.collider != null)
                        {
                            if (hit.collider.tag == "Player")
                            {
                                hit.collider.GetComponent<Player2D>().Damage(damage * cr.damage / 2);
                            }
                            else if (hit.collider.tag == "BossHealer")
                            {
                                hit.collider.GetComponent<Destroyable>().Damage(damage * cr.damage / 2);
                            }
                            GameObject beam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);
                            beam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                            beam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                        }
                        else
                        {
                            GameObject beam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);
                            beam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                            beam.GetComponent<LineRenderer>().SetPosition(1, laser.transform.position + R * Vector2.right * 10);
                        }
                        laser.transform.rotation = Quaternion.Euler(0, 0, i + angle + start);
                    }
                    yield return new WaitForSeconds(0.05f * cr.delay);
                }
            }
        }
        Debug.Log("Boss performed attack #" + cr.type + ", " + cr.id);
        // Aiming resumes and the next Idle is queued with a wait between 1% and 300% of delay,
        // e.g. 0.01 to 3 seconds for delay 1. Only after that is the Attacking flag cleared.
        look = true;
        StartCoroutine(Idle(Random.Range(cr.delay * .01f, cr.delay * 3f)));
        anim.SetBool("Attacking", false);
    }

    /// <summary>
    /// Waits, then either starts an attack by freezing the aim and setting Attacking or, with the
    /// player out of range, schedules itself again after 0.5 seconds, so the check repeats until
    /// the player comes close.
    /// </summary>
    IEnumerator Idle(float time)
    {
        yield return new WaitForSeconds(time);
        if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) < detectionRange)
        {
            look = false;
            anim.SetBool("Attacking", true);
        }
        else
        {
            StartCoroutine(Idle(0.5f));
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "BossHealer")
        {
            if (health < 250)
            {
            }
        }
    }
    /// <summary>
    /// Health is shown as a fraction of 200, so health 150 gives 0.75 on the bar. At zero or below,
    /// every destroyPrefab entry is spawned at the boss's position and rotation before the object
    /// is destroyed.
    /// </summary>
    public void Damage(int damage)
    {
        health -= damage;

        GetComponent<HealthBar>().healthDisplay = health * (1f/200f);

        if (health <= 0)
        {
            for (int i = 0; i < destroyPrefab.Count; i++)
            {
                Instantiate(destroyPrefab[i], transform.position, transform.rotation);
            }
            Destroy(gameObject);
        }
    }
}
/// <summary>
/// Settings for one boss attack. Fire handles only type 0, where id picks the pattern: 0 is a burst
/// of amount jittered rays, 1 a single sweeping ray and 2 a sweep of several arms. damage
/// multiplies the boss's damage, spread sets the jitter or the angular step, and delay scales both
/// the wait between sweep steps and the idle pause after the attack.
/// </summary>
[System.Serializable]
public class AttackOld
{
    public int type;
    public int id;        //for custom use
    public int damage;
    public float spread;
    public float delay;   //between attacks
    public int amount = 1;
}
