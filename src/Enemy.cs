/*
 * Drives one 2D enemy. Start scales its stats by difficulty, then Update each frame either chases
 * and attacks the player through Move or wanders near its spawn point through Idle. The shared
 * cooldown counter links these: CanSeePlayer sets it, Update counts it down per frame, and any
 * positive value keeps the enemy chasing after sight is lost. Attacks run as coroutines that flip
 * speedMult while they play. Damage lowers health and calls Die once, and Save copies the enemy's
 * state into the save data.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(HealthBar))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class Enemy : MonoBehaviour
{
    private Rigidbody2D rb;
    private Animator anim;
    /// <summary>
    /// Indexed by position: 0 plays footsteps, 1 gets a random pitch and is stopped on death, and 2
    /// plays clips through PlaySound. The object therefore needs at least three AudioSource
    /// components.
    /// </summary>
    private AudioSource[] audioSources;

    /// <summary>
    /// Set by EnvironmentLoader when the enemy is rebuilt from a save. While the game is loading,
    /// Start destroys any enemy without it.
    /// </summary>
    public bool loaded = false;
    private bool dead = false;
    /// <summary>
    /// True while inside a Climbable-tagged trigger; Move uses it to cancel gravity.
    /// </summary>
    private bool onLadder;

    [Header("Enemy Data")]
    public int health = 50;
    public int id;
    /// <summary>
    /// Frame counter for alert state. Positive values keep the enemy chasing and count down each
    /// active frame, and zero lets it idle when the player is unseen. Negative values freeze it and
    /// count up to zero, so -120 holds it still for 120 frames.
    /// </summary>
    public int cooldown;
    public int headshotMultiplier = 20;
    /// <summary>
    /// Full cone angle in degrees; with 45 the player must lie within 22.5 degrees of the facing
    /// direction.
    /// </summary>
    public float FOV = 45f;
    public float detectionRange;
    public LayerMask coverMask;
    public LayerMask ground;
    /// <summary>
    /// Picks this enemy's Perlin noise row, so enemies sharing Time.time wander differently.
    /// </summary>
    private int idleOffset;

    /// <summary>
    /// Facing used by melee rays and the sight cone, kept matching the sign of
    /// transform.localScale.x.
    /// </summary>
    private Vector3 direction;
    public Vector3 idlePosition;

    [Header("Movement Data")]
    private float speedMult = 1f;
    public Vector2 speed = new Vector2(5f, 0f);
    public float idleAreaMin = -5f;
    public float idleAreaMax = 5f;
    public Vector3 raycastOffset = new Vector3(0f, 2f, 0f);

    [Header("Combat Data")]
    public EnemyAttack[] attacks;

    public bool attackOnDeath;
    public int onDeathAttack;
    public int damage;

    /// <summary>
    /// Time.time after which the next close attack may start; ranged attacks wait 3 more seconds
    /// past it.
    /// </summary>
    private float attackDelay;

    public LayerMask layerMask;
    public Transform shot;

    public GameObject bloodHitPrefab;

    [Header("Sound Data")]
    public AudioClip deathSound;

    public AudioClip hurtSound;
    public AudioClip headShotSound;
    public AudioClip[] footstepSounds;

    private EnemyData data = new EnemyData();

    private void Start()
    {
        // These multiply whatever values are already set, so stats changed before Start, for
        // example by EnemySpawner, are scaled again here.
        damage = (int)(damage * GameManager.control.difficulty.enemyDamageMultiplier);
        health = (int)(health * GameManager.control.difficulty.enemyHealthMultiplier);
        speed *= GameManager.control.difficulty.enemySpeedMultiplier;

        idlePosition = transform.position;
        // While a save loads, enemies placed in the scene remove themselves, leaving only the ones
        // EnvironmentLoader rebuilt.
        if (!loaded && GameManager.control != null && GameManager.control.loading)
        {
            Destroy(gameObject);
            return;
        }
        speed *= Random.Range(.8f, 1.2f); // Give speed small inconsistencies amongst different enemies;

        // EnvironmentLoader restores the scale from the saved dirX, which this line turns back
        // into a facing.
        direction = Vector2.right * transform.localScale.x;

        GameManager.control.enemies.Add(this);

        audioSources = GetComponents<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        audioSources[1].pitch = Random.Range(0.5f, 1.5f);
        idleOffset = Random.Range(-100, 100);

        anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
    }

    public void Save()
    {
        // Writes into this enemy's single EnemyData instance before appending it to the save list.
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.health = health;
        data.id = id;
        data.dirX = direction.x;
        GameManager.control.saveData.enemies.Add(data);
    }

    private void Update()
    {
        // A zero time scale skips all AI, including cooldown counting.
        if (Time.timeScale == 0)
        {
            return;
        }
        if (health > 0 && cooldown >= 0)
        {
            // CanSeePlayer runs first on every active frame, so a sighting refreshes the cooldown
            // even while already alerted. Being within 3 units also forces a chase.
            if (CanSeePlayer() || cooldown > 0 || Vector2.Distance(transform.position, GameManager.control.player.transform.position) < 3f)
            {
                Move();
            }
            else
            {
                Idle();
            }
            anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));

            if (cooldown > 0)
            {
                cooldown -= 1;
            }
        }
        else if (health > 0)
        {
            // Negative cooldown is a dormant delay: the enemy neither moves nor looks for the
            // player until it reaches zero.
            cooldown += 1;
        }
    }

    private void Move()
    {
        // Only the far branch overwrites this. Within 2 units the force below uses the current
        // velocity negated, so it pushes against the enemy's motion.
        Vector2 velocity = rb.velocity;

        if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) > 2f)
        {
            // If the randomly picked attack is not a projectile, it is simply skipped this frame.
            if (attackDelay + 3 < Time.time)
            {
                EnemyAttack attack = attacks[Random.Range(0, attacks.Length)];
                if (attack.type == AttackType.Projectile)
                {
                    StartCoroutine(Attack(attack));
                    attackDelay = Time.time + attack.delayAmount;
                }
            }

            // Example: speed.x 5 facing left (scale -1) gives velocity.x 5, and the force uses
            // -velocity, so the push is 5 leftward. With speedMult -2 it becomes 10 rightward.
            velocity.x = transform.localScale.x * -speed.x * speedMult;
            velocity.y = transform.localScale.y * -speed.y * speedMult;
        }
        else
        {
            // The Exists check ensures a non-projectile attack is present for the reroll loop
            // below to find.
            if (attackDelay < Time.time && System.Array.Exists(attacks, a => a.type != AttackType.Projectile))
            {
                EnemyAttack attack = attacks[Random.Range(0, attacks.Length)];
                while (attack.type != AttackType.Melee &&
                    attack.type != AttackType.Slam &&
                    attack.type != AttackType.Area)
                {
                    attack = attacks[Random.Range(0, attacks.Length)];
                }
                Debug.Log(attack.type);
                StartCoroutine(Attack(attack));
                attackDelay = Time.time + attack.delayAmount;
            }
        }

        Vector3 groundNormal;
        // Force is applied only on a Ground-tagged surface. Projecting it onto that surface's
        // normal keeps the push along slopes.
        if (CheckCollisions(out groundNormal))
            rb.AddForce(Vector3.ProjectOnPlane(-velocity, groundNormal));

        // Facing updates after the force, so this frame's push used the previous scale.
        if (GameManager.control.player.transform.position.x > transform.position.x)
        {
            direction = Vector2.right;
            transform.localScale = new Vector3(1, 1, 1);
        }
        else if (GameManager.control.player.transform.position.x < transform.position.x)
        {
            direction = Vector2.left;
            transform.localScale = new Vector3(-1, 1, 1);
        }

        // With the enemy on a ladder and the player level or above, gravity is removed; every
        // other case sets it back to 2.
        if (onLadder)
        {
            if (GameManager.control.player.transform.position.y >= transform.position.y)
            {
                rb.gravityScale = 0f;
                return;
            }
        }
        rb.gravityScale = 2f;
    }

    private void Idle()
    {
        // Perlin output minus 0.4 gives roughly -0.4 to 0.6.
        float perlin = Mathf.PerlinNoise(Time.time, idleOffset) - .4f;
        // This dead zone lets the enemy stand still at times.
        if (perlin < .05 && perlin > -.05) perlin = 0;
        // Past an edge while heading further out, the sign flips. Example: idlePosition.x 10 and
        // idleAreaMin -5, at x 4.5 with -0.2, becomes 0.2 and pushes right.
        if ((transform.position.x < idlePosition.x + idleAreaMin && perlin < 0f) || (transform.position.x > idlePosition.x + idleAreaMax && perlin > 0f)) perlin = -perlin;

        if (perlin > 0f)
        {
            direction = Vector2.right;
            transform.localScale = new Vector3(1f, 1, 1);
        }
        else if (perlin < 0f)
        {
            direction = Vector2.left;
            transform.localScale = new Vector3(-1f, 1, 1);
        }

        // Example: noise 0.3 with speed (5, 0) pushes (3, 0).
        rb.AddForce(perlin * speed * 2f);
    }

    /// <summary>
    /// With doAnim false the trigger and wind-up wait are skipped, as Die does for the on-death
    /// attack.
    /// </summary>
    private IEnumerator Attack(EnemyAttack attack, bool doAnim = true)
    {
        // Stays -2 through the wind-up and returns to 1 only when the coroutine finishes.
        speedMult = -2f;
        if (attack.type == AttackType.Melee)
        {
            if (doAnim)
            {
                anim.SetTrigger("Attack");
                // attack.speed is the wind-up in seconds; for projectiles it is also the launch
                // impulse.
                yield return new WaitForSeconds(attack.speed);
            }
            if (attack.prefab != null)
                Instantiate(attack.prefab, transform.position + raycastOffset, Quaternion.identity, transform);
            RaycastHit2D playerRay = Physics2D.Raycast(transform.position + raycastOffset, direction, 2.5f, layerMask);
            if (playerRay.collider != null)
            {
                Debug.DrawLine(transform.position + raycastOffset, playerRay.point, Color.green, attack.delayAmount);
                if (playerRay.collider.tag == "Player")
                {
                    Debug.Log("Somthing has hit the player!");
                    // Dealt damage is the attack's damage times the enemy's scaled base, e.g. 2 ×
                    // 15 = 30.
                    playerRay.collider.GetComponent<Player2D>().Damage(attack.damage * damage);
                    Instantiate(bloodHitPrefab, playerRay.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), playerRay.normal));
                }
            }
            else
            {
                Debug.DrawRay(transform.position + raycastOffset, direction, Color.red, attack.delayAmount);
            }
        }
        else if (attack.type == AttackType.Projectile)
        {
            if (doAnim)
            {
                anim.SetTrigger("Launch");
                yield return new WaitForSeconds(attack.speed);
            }
            GameObject bullet = Instantiate(attack.prefab, shot.position, Quaternion.identity);

            // Aim angle from muzzle to player; an offset of (3, 3) gives 45 degrees.
            float AngleRad = Mathf.Atan2(GameManager.control.player.transform.position.y - shot.transform.position.y, GameManager.control.player.transform.position.x - shot.transform.position.x);
            float angle = (180 / Mathf.PI) * AngleRad;

            bullet.transform.rotation = Quaternion.Euler(0f, 0f, angle);
            // The impulse goes along the bullet's local x axis, which the z rotation points at the
            // player.
            bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(attack.speed, 0f), ForceMode2D.Impulse);
            bullet.GetComponent<EnemyBullet>().damage = damage * attack.damage;
        }
        else if (attack.type == AttackType.Slam)
        {
            if (doAnim)
            {
                anim.SetTrigger("Slam");
                yield return new WaitForSeconds(attack.speed);
            }
            // Reads the ground normal so the effect and side sweeps follow a slope.
            RaycastHit2D groundRay = Physics2D.Raycast(transform.position, Vector2.down, .1f, layerMask);
            Vector2 normal = groundRay.normal;
            Instantiate(attack.prefab, transform.position, Quaternion.LookRotation(Vector3.forward, normal));

            // Sweeps 3 units along the surface, right then left, from 0.1 above it. Each
            // Player-tagged collider hit takes damage.
            RaycastHit2D[] inRange = Physics2D.RaycastAll(transform.position + (Vector3)(normal * .1f), Vector3.ProjectOnPlane(Vector2.right, normal), 3f, layerMask);
            Debug.DrawRay(transform.position + (Vector3)(normal * .1f) + Vector3.left * 3f, Vector3.ProjectOnPlane(Vector2.right, normal) * 6f, Color.green, 3f);
            foreach (RaycastHit2D hit in inRange)
            {
                if (hit.collider.tag == "Player")
                {
                    Debug.Log("Hit " + hit.collider.name);
                    hit.collider.GetComponent<Player2D>().Damage(attack.damage * damage);
                }
            }

            inRange = Physics2D.RaycastAll(transform.position + (Vector3)(normal * .1f), Vector3.ProjectOnPlane(Vector2.left, normal), 3f, layerMask);
            foreach (RaycastHit2D hit in inRange)
            {
                if (hit.collider.tag == "Player")
                {
                    Debug.Log("Hit " + hit.collider.name);
                    hit.collider.GetComponent<Player2D>().Damage(attack.damage * damage);
                }
            }
        }

        speedMult = 1f;
        Debug.Log("Enemy Attack");
    }

    public void Damage(int damageAmount)
    {
        PlaySound(hurtSound);
        anim.SetTrigger("Damage");

        health -= damageAmount;
        if (health <= 0)
        {
            if (!dead)
            {
                GetComponent<HealthBar>().healthDisplay = 0;
                Die();
            }
        }
        else
        {
            // The bar reads health as hundredths, so 35 health shows 0.35.
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }

    public void Die()
    {
        dead = true;
        audioSources[1].Stop();
        PlaySound(deathSound);
        anim.SetTrigger("Die");
        if (attackOnDeath) StartCoroutine(Attack(attacks[onDeathAttack], false));

        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            col.enabled = false;
        }
        // Needs at least one child. In endless mode an item may then drop with chance id /
        // enemyPrefabs.Length; 1f forces float division, so id 3 of 6 gives 0.5.
        foreach (Collider2D col in transform.GetChild(0).GetComponents<Collider2D>())
        {
            col.enabled = false;
        }
        // If endless mode, instantiate item
        if (GameManager.control.endlessMode && GameManager.Chance(1f*id / GameManager.control.enemyPrefabs.Length))
            Instantiate(GameManager.control.itemPrefabs[Random.Range(0, GameManager.control.itemPrefabs.Length)], transform.position, Quaternion.identity);
        // Undoes the Start registration. Destroy(this) removes only this component, leaving the
        // body in the scene.
        GameManager.control.enemies.Remove(this);
        Destroy(this);
    }

    private bool CanSeePlayer()
    {
        RaycastHit2D ray;

        // Aims from the eye point at 0.8 above the player's pivot.
        Vector3 dir = GameManager.control.player.transform.position + new Vector3(0f, 0.8f) - (transform.position + raycastOffset);
        if (Vector3.Angle(dir, direction) <= FOV * .5f)
        {
            // Only the first coverMask collider within detectionRange counts, so cover blocks
            // sight.
            ray = Physics2D.Raycast(transform.position + raycastOffset, dir, detectionRange, coverMask);
            if (ray.collider != null)
            {
                Debug.DrawLine(transform.position + raycastOffset, ray.point, Color.green);
                if (ray.transform.CompareTag("Player"))
                {
                    // Alerts every Enemy collider within 10 units, this one included, to 600
                    // frames; its own value then becomes 500.
                    foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position + new Vector3(0f, 2f, 0f), 10f))
                    {
                        if (col.GetComponent<Enemy>() != null)
                        {
                            col.GetComponent<Enemy>().cooldown = 600;
                        }
                    }
                    cooldown = 500;
                    return true;
                }
            }
            else
            {
                Debug.DrawRay(transform.position + raycastOffset, dir, Color.red);
            }
        }
        return false;
    }

    public void PlaySound(AudioClip sound)
    {
        // All clips share source 2, so a new one cuts off the last.
        audioSources[2].pitch = Random.Range(0.8f, 1.2f);
        audioSources[2].clip = sound;
        audioSources[2].Play();
    }

    public void FootStep()
    {
        audioSources[0].pitch = Random.Range(0.85f, 1.15f);
        // SoundManager's index picks the default clip. A FootstepSoundOverride on ground within
        // 0.5 units below replaces it using its id.
        audioSources[0].clip = footstepSounds[SoundManager.sound.soundIndex];
        RaycastHit2D ray = Physics2D.Raycast(transform.position, Vector2.down, .5f, layerMask);
        if (ray.collider != null)
        {
            if (ray.collider.GetComponent<FootstepSoundOverride>() != null)
            {
                audioSources[0].clip = footstepSounds[ray.collider.GetComponent<FootstepSoundOverride>().id];
            }
        }
        audioSources[0].Play();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.GetComponent<Door>() != null)
        {
            // Hitting a Door at relative speed above 0.5 opens it.
            if (collision.relativeVelocity.magnitude > .5)
            {
                Door door = collision.collider.GetComponent<Door>();
                door.Open(true);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Climbable")
        {
            onLadder = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Climbable")
        {
            onLadder = false;
        }
    }

    /// <summary>
    /// Casts down, then left, then right. The first cast hitting anything decides: true only if
    /// that collider is tagged Ground. With no hit the normal is up.
    /// </summary>
    private bool CheckCollisions(out Vector3 normal)
    {
        RaycastHit2D ray = Physics2D.CircleCast(transform.position, 0.1f, Vector2.down, .1f, ground);
        if (ray.collider != null)
        {
            normal = ray.normal;
            Debug.DrawLine(transform.position, ray.point);
            if (ray.collider.tag == "Ground")
            {
                // Close enough to floor
                return true;
            }
            else
            {
                return false;
            }
        }
        ray = Physics2D.CircleCast(transform.position, 0.2f, Vector2.left, .5f, ground);
        if (ray.collider != null)
        {
            normal = ray.normal;
            Debug.DrawLine(transform.position, ray.point);
            if (ray.collider.tag == "Ground")
            {
                // Close enough to floor
                return true;
            }
            else
            {
                return false;
            }
        }
        ray = Physics2D.CircleCast(transform.position, 0.2f, Vector2.right, .5f, ground);
        if (ray.collider != null)
        {
            normal = ray.normal;
            Debug.DrawLine(transform.position, ray.point);
            if (ray.collider.tag == "Ground")
            {
                // Close enough to floor
                return true;
            }
            else
            {
                return false;
            }
        }
        normal = Vector2.up;
        return false;
    }

    public enum AttackType
    {
        /// <summary>
        /// Unity stores enum fields as integers, so renumbering would change attacks already set in
        /// the inspector.
        /// </summary>
        Projectile = 0,
        Melee = 1,
        Area = 2,
        Slam = 3
    }
}
