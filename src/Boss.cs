/*
 * Drives a 2D boss enemy. On each unpaused frame it checks whether it sees the player or is still
 * pursuing them, turns to face them, and picks a random attack: ranged when the player is farther
 * than 3 units, melee when closer. It also pushes itself along the ground. Attacks run as
 * coroutines that slow the boss, wait out a wind-up, then fire a ray, laser, bullet or summoned
 * enemy. Damage and Die update the HealthBar, and death disables colliders, kills nearby Enemy
 * objects and removes the boss from GameManager.control.bosses. Healers inside its trigger restore
 * health on a timer while a laser is drawn to the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(HealthBar))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class Boss : MonoBehaviour
{
    /// <summary>
    /// health is the live value; Start copies its inspector value into maxHealth, so the health bar
    /// ratio is measured against the starting health.
    /// </summary>
    public int health = 50, headshotMultiplier = 6;
    /// <summary>
    /// A single BossData instance is filled in place and appended by each Save call.
    /// </summary>
    private BossData data = new BossData();
    /// <summary>
    /// Must be true for a boss to survive Start while the GameManager is loading; otherwise it
    /// destroys itself.
    /// </summary>
    public bool loaded = false;
    private bool dead = false;
    private Animator anim;
    private Rigidbody2D rb;
    private AudioSource[] audioSources;

    [Header("Boss Data")]
    public bool flying = false;
    public int id;
    /// <summary>
    /// Frames of pursuit left after the player was last seen; CanSeePlayer resets it to 500 and
    /// Update counts it down. A negative value keeps the boss idle while Update counts it up by one
    /// per frame until it reaches 0.
    /// </summary>
    public int cooldown;
    /// <summary>
    /// Full view cone in degrees; CanSeePlayer allows half on each side of direction, so 45 accepts
    /// targets within 22.5°.
    /// </summary>
    public float FOV = 45f;
    public int maxHealth;
    public float speed = 5f;
    /// <summary>
    /// Unit facing vector used for melee and sight rays; set from localScale in Start and from the
    /// player's side on every active frame.
    /// </summary>
    private Vector3 direction;
    /// <summary>
    /// DoAttack sets this to -0.1 while an attack runs, turning the push into a slight backward
    /// drift, and restores 1 afterward.
    /// </summary>
    private float speedMult = 1;
    public Vector3 raycastOffset = new Vector3(0, 2, 0);
    public LayerMask ground, coverMask;
    public GameObject deadBossPrefab;
    public UnityEvent onDie;

    [Header("Combat Data")]
    public List<Attack> attacks;
    public bool ranged = false;
    public int damage = 1;
    public float detectionRange = 5f;
    /// <summary>
    /// Time.time before which no new attack is chosen; raised by each chosen attack's delayAmount.
    /// </summary>
    private float attackDelay = .5f;
    public LayerMask layerMask;
    public Transform shot, laser;
    public GameObject bulletPrefab;
    public GameObject laserPrefab;
    public GameObject summonPrefab;

    /// <summary>
    /// Healers currently inside the trigger; a Heal loop keeps going only while its healer remains
    /// in this list.
    /// </summary>
    private List<Transform> healers = new List<Transform>();

    [Header("Sound Data")]
    public AudioClip deathSound;
    public AudioClip hurtSound, headShotSound;
    // Start is called before the first frame update
    void Start()
    {
        // A boss that is not marked loaded is destroyed whenever the GameManager reports that it
        // is loading.
        if (!loaded && GameManager.control != null && GameManager.control.loading)
        {
            Destroy(gameObject);
        }
        else
        {
            maxHealth = health;
            direction = Vector2.right * transform.localScale.x;
            GameManager.control.bosses.Add(this);
            // Indices 1 and 2 are used, so the object needs at least three AudioSource components.
            // Source 1 gets a random pitch and is stopped on death; source 2 plays clips through
            // PlaySound.
            audioSources = GetComponents<AudioSource>();
            rb = GetComponent<Rigidbody2D>();
            anim = GetComponent<Animator>();
            audioSources[1].pitch = Random.Range(0.5f, 1.5f);
            anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
        }
    }

    /// <summary>
    /// Stores the raw quaternion components rather than Euler angles, plus health, id and facing x.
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
        data.health = health;
        data.id = id;
        data.dirX = direction.x;
        GameManager.control.saveData.bosses.Add(data);
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs while the game is paused with a zero time scale.
        if(Time.timeScale == 0) return;
        // Healer lasers are re-anchored every frame so both ends follow the healer and the boss as
        // they move.
        foreach(Transform t in healers)
        {
            t.GetComponent<BossHealer>().laser.SetPosition(0, t.position);
            t.GetComponent<BossHealer>().laser.SetPosition(1, transform.position + raycastOffset);
        }
        // Because of short-circuiting, CanSeePlayer runs first in the condition below, so a
        // sighting refreshes cooldown before the other checks.
        if (health > 0 && cooldown >= 0)
        {
            // The boss engages if it sees the player, is still inside its pursuit cooldown, or the
            // player is within 6 units regardless of sight.
            if (CanSeePlayer() || cooldown > 0 || Vector2.Distance(transform.position, GameManager.control.player.transform.position) < 6)
            {
                if (GameManager.control.player.transform.position.x > transform.position.x)
                {
                    direction = Vector2.right;
                    transform.localScale = new Vector3(1,1,1);
                }
                else
                {
                    direction = Vector2.left;
                    transform.localScale = new Vector3(-1,1,1);
                }
                // Only the far branch overwrites vel.x, so when the player is close the later
                // force opposes the current motion and brakes the boss.
                Vector2 vel = rb.velocity;
                if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) > 3)
                {
                    // Exists guarantees at least one non-melee attack, so the reroll loop below
                    // always ends on one.
                    if (attackDelay < Time.time && attacks.Exists(a => a.type != Attack.AttackType.Melee))
                    {
                        Attack attack = attacks[Random.Range(0, attacks.Count)];
                        while (attack.type == Attack.AttackType.Melee)
                        {
                            attack = attacks[Random.Range(0, attacks.Count)];
                        }
                        StartCoroutine(DoAttack(attack));
                        attackDelay = Time.time + attack.delayAmount;
                    }
                    // Facing right (scale 1) with speed 5 gives vel.x = -5; the force step negates
                    // it to +5, pushing toward the player.
                    vel.x = transform.localScale.x * -speed * speedMult;
                }
                else
                {
                    // Same selection as the ranged branch, restricted to melee attacks when within
                    // 3 units.
                    if (attackDelay < Time.time && attacks.Exists(a => a.type == Attack.AttackType.Melee))
                    {
                        Attack attack = attacks[Random.Range(0, attacks.Count)];
                        while (attack.type != Attack.AttackType.Melee)
                        {
                            attack = attacks[Random.Range(0, attacks.Count)];
                        }
                        StartCoroutine(DoAttack(attack));
                        attackDelay = Time.time + attack.delayAmount;
                    }
                    
                }
                Vector3 n;
                // Force is applied only when a Ground-tagged surface is found. -vel projected onto
                // the surface plane keeps the push along the slope: on flat ground with n =
                // (0,1,0), -vel = (5, -vy) becomes (5, 0).
                if (CheckCollisions(out n))
                    rb.AddForce(Vector3.ProjectOnPlane(-vel, n), ForceMode2D.Force);
                    
            }
            if (cooldown > 0)
            {
                cooldown--;
            }
            anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
        }
        else if (health > 0)
        {
            // A negative cooldown ticks up toward 0, after which the boss becomes active again.
            cooldown++;
        }
    }

    /// <summary>
    /// Branches without a yield finish inside StartCoroutine, before Update raises attackDelay.
    /// </summary>
    IEnumerator DoAttack(Attack attack)
    {
        speedMult = -.1f;
        Debug.Log("Boss Attack");
        if(attack.type == Attack.AttackType.Melee)
        {
            anim.SetTrigger("Hit");
            RaycastHit2D hit = Physics2D.Raycast(transform.position + raycastOffset, direction, 3, layerMask);
            if (hit.collider != null)
            {
                Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green, attack.delayAmount);
                // Melee has no yield, so this check runs before Update sets the new attackDelay
                // and passes whenever this attack was just chosen.
                if (hit.collider.tag == "Player" && attackDelay < Time.time)
                {
                    Debug.Log("Somthing has hit the player!");
                    hit.collider.GetComponent<Player2D>().Damage(damage);
                }
            }
            else
            {
                Debug.DrawRay(transform.position + raycastOffset, direction, Color.red, attack.delayAmount);
            }
        }
        else if(attack.type == Attack.AttackType.Laser)
        {
            anim.SetTrigger("Summon");
            // Atan2 gives the angle from the laser origin to the player in radians; a player
            // straight above yields π/2, converted to 90°.
            float AngleRad = Mathf.Atan2(GameManager.control.player.transform.position.y - laser.transform.position.y, GameManager.control.player.transform.position.x - laser.transform.position.x);
            // Get Angle in Degrees
            float AngleDeg = (180 / Mathf.PI) * AngleRad;
            // Rotate Object
            laser.transform.rotation = Quaternion.Euler(0, 0, AngleDeg);
            // Aim is fixed before the wind-up, so a player who moves during the wait can leave the
            // line of fire.
            yield return new WaitForSeconds(attack.attackDelay);
            Quaternion rot = laser.transform.rotation;
            // Shifts the quaternion's z component by up to spread × 0.01 either way to scatter the
            // shot.
            rot.z = laser.transform.rotation.z + Random.Range(attack.spread * -.01f, attack.spread * .01f);
            // Unlimited range; a hit on the player or on a healer applies the boss's damage times
            // the attack's multiplier.
            RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, rot * Vector2.right, Mathf.Infinity, layerMask);
            if(hit.collider != null)
            {
                if(hit.collider.tag == "Player")
                {
                    hit.collider.GetComponent<Player2D>().Damage(damage * attack.damage);
                }
                else if(hit.collider.tag == "BossHealer")
                {
                    hit.collider.GetComponent<Destroyable>().Damage(damage * attack.damage);
                }
                // The spawned line runs to the hit point, or 10 units along the ray when nothing
                // is hit.
                GameObject line = Instantiate(laserPrefab, laser.transform.position, laser.transform.rotation);
                line.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                line.GetComponent<LineRenderer>().SetPosition(1, hit.point);
            }
            else
            {
                GameObject line = Instantiate(laserPrefab, laser.transform.position, laser.transform.rotation);
                line.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                line.GetComponent<LineRenderer>().SetPosition(1, laser.transform.position + rot * Vector2.right * 10);
            }
        }
        else if(attack.type == Attack.AttackType.Projectile)
        {
            anim.SetTrigger("Launch");
            GameObject p = Instantiate(bulletPrefab, shot.position, Quaternion.identity);
            // The angle is taken before the wait, so the bullet heads toward where the player
            // stood when the launch began.
            float AngleRad = Mathf.Atan2(GameManager.control.player.transform.position.y - shot.transform.position.y, GameManager.control.player.transform.position.x - shot.transform.position.x);
            // Get Angle in Degrees
            float AngleDeg = (180 / Mathf.PI) * AngleRad;
            yield return new WaitForSeconds(attack.attackDelay);
            // Rotate Object
            p.transform.rotation = Quaternion.Euler(0, 0, AngleDeg);
            // The force is along the bullet's local x after rotation, so it travels at AngleDeg.
            p.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(5000,0));
            p.GetComponent<EnemyBullet>().damage = damage * attack.damage;
        }
        else if(attack.type == Attack.AttackType.Summon)
        {
            anim.SetTrigger("Summon");
            // summonPrefab appears spread units ahead on the facing side; after attackDelay, the
            // enemy at enemyPrefabs[attack.id] spawns at the same spot.
            Vector3 spawnPosition = transform.position + new Vector3(attack.spread * direction.x,0);
            Instantiate(summonPrefab, spawnPosition, Quaternion.identity);
            yield return new WaitForSeconds(attack.attackDelay);
            Instantiate(GameManager.control.enemyPrefabs[attack.id], spawnPosition, Quaternion.identity);
        }
        Debug.Log("Boss Completed Attack " + attack.name);
        speedMult = 1;
    }

    /// <summary>
    /// The bar shows health / maxHealth; for example, 30 of 50 gives 0.6. The dead flag keeps Die
    /// from running twice on later hits.
    /// </summary>
    public void Damage(int damageAmount)
    {
        PlaySound(hurtSound);
        anim.SetTrigger("Damage");
        health -= damageAmount;
        if(health <= 0)
        {
            if(!dead)
            {
                GetComponent<HealthBar>().healthDisplay =  0;
                Die();
            }
        }
        else
        {
            GetComponent<HealthBar>().healthDisplay =  (float)health / maxHealth;
        }
    }

    public void Die()
    {
        onDie.Invoke();
        dead = true;
        PlaySound(deathSound);
        anim.SetTrigger("Die");
        audioSources[1].Stop();
        // Disables colliders on the boss and on its first child; the child lookup requires at
        // least one child.
        foreach(Collider2D c in GetComponents<Collider2D>())
        {
            c.enabled = false;
        }
        foreach(Collider2D c in transform.GetChild(0).GetComponents<Collider2D>())
        {
            c.enabled = false;
        }
        // Every Enemy within 20 units of a point 2 units above the boss dies too.
        foreach(Collider2D c in Physics2D.OverlapCircleAll(transform.position + new Vector3(0,2), 20f))
        {
            if(c.GetComponent<Enemy>() != null)
            {
                c.GetComponent<Enemy>().Die();
            }
        }
        
        Instantiate(deadBossPrefab, transform.position, transform.rotation);
        // Sets the player's delay to 4 seconds from now.
        GameManager.control.player.GetComponent<Player2D>().delay = Time.time + 4f;
        GameManager.control.bosses.Remove(this);
        // Destroy(this) removes only this component; the GameObject and its other components
        // remain.
        Destroy(this);
    }

    /// <summary>
    /// Returns true only when the player is within half the FOV of direction and the first
    /// coverMask hit within detectionRange is tagged Player. A true result also sets cooldown to
    /// 500 frames.
    /// </summary>
    protected bool CanSeePlayer()
    {
        RaycastHit2D hit;
        
        Vector3 targetDir = GameManager.control.player.transform.position - (transform.position + raycastOffset);

        // check if player is in FOV
        if (Vector3.Angle(targetDir, direction) <= FOV * 0.5f)
        {
            hit = Physics2D.Raycast(transform.position + raycastOffset, targetDir, detectionRange, coverMask.value);
            if (hit.collider != null)
            {
                Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green);
                // if hit something other than the player, they're behind some cover
                if (hit.transform.CompareTag("Player"))
                {
                    cooldown = 500;
                    return (true);
                }
            }
            else
            {
                // Draw the ray for debbuging
                Debug.DrawRay(transform.position + raycastOffset, targetDir, Color.red);
            }
        }
        return (false);
    }

    public void PlaySound(AudioClip sound)
    {
        // Each call picks a pitch between 0.8 and 1.2, and the new clip cuts off anything still
        // playing on this source.
        audioSources[2].pitch = Random.Range(0.8f, 1.2f);
        audioSources[2].clip = sound;
        audioSources[2].Play();
    }

    /// <summary>
    /// Each healer entering the trigger is tracked and starts its own heal loop.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "BossHealer")
        {
            healers.Add(other.transform);
            StartCoroutine(Heal(other.transform));
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.tag == "BossHealer")
        {
            // On exit the healer's laser collapses to a zero-length line at the healer.
            other.transform.GetComponent<BossHealer>().laser.SetPosition(1, other.transform.position);
            healers.Remove(other.transform);
        }
    }

    /// <summary>
    /// Adds one health, capped at maxHealth, then waits 1/amount seconds and restarts while the
    /// healer is still tracked. An amount of 2 gives about 2 health per second.
    /// </summary>
    public IEnumerator Heal(Transform healer)
    {
        
        float amount = healer.GetComponent<BossHealer>().amount;
        if(health < maxHealth)
        {
            health++;
        }
        healer.GetComponent<BossHealer>().laser.SetPosition(0, healer.position);
        healer.GetComponent<BossHealer>().laser.SetPosition(1, transform.position + raycastOffset);
        yield return new WaitForSeconds(1/amount);
        if(healers.Contains(healer))StartCoroutine(Heal(healer));
    }

    /// <summary>
    /// Casts down, then left, then right against the ground mask; the first cast that hits anything
    /// decides the result. Returns true only if that collider is tagged Ground. normal is the hit's
    /// surface normal, or up when nothing is hit.
    /// </summary>
    bool CheckCollisions(out Vector3 normal)
    {
        RaycastHit2D rHit;
        if(rHit = Physics2D.CircleCast(transform.position, 0.1f, Vector2.down, 0.1f, ground.value))
        {
            normal = rHit.normal;
            Debug.DrawLine(transform.position, rHit.point);
            if(rHit.collider.tag == "Ground")
            {
                return true;
            }
            else return false;
        } 
        else if(rHit = Physics2D.CircleCast(transform.position, 0.2f, Vector2.left, 0.5f, ground.value))
        {
            normal = rHit.normal;
            Debug.DrawLine(transform.position, rHit.point);
            if(rHit.collider.tag == "Ground")
            {
                return true;
            }
            else return false;
        }
        else if(rHit = Physics2D.CircleCast(transform.position, 0.2f, Vector2.right, 0.5f, ground.value))
        {
            normal = rHit.normal;
            Debug.DrawLine(transform.position, rHit.point);
            if(rHit.collider.tag == "Ground")
            {
                return true;
            }
            else return false;
        }
        else 
        {
            normal = Vector2.up;
            return false;
        }
    }
}
/// <summary>
/// delayAmount spaces out attack choices and attackDelay is the wind-up inside DoAttack. spread is
/// laser scatter or summon offset, damage multiplies the boss's damage, and id indexes enemyPrefabs
/// for summons.
/// </summary>
[System.Serializable]
public class Attack
{
    public enum AttackType{
        Projectile,
        Laser,
        Summon,
        Melee
    }
    public AttackType type;
    public string name = "Attack";
    public float delayAmount = .1f;
    public float attackDelay;
    public float spread;
    public int damage = 1;
    public int id;
}
