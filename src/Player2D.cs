/*
 * Drives the player character each frame: it reads input, runs either the standing or the crawling
 * behaviour, and handles the "Use" button against whatever is currently in reach. The trigger
 * callbacks fill the reach lists (pickups, interactions, notes) and the single slots
 * (openableDoor, throwable), and Update drains them. Persistent player state lives in
 * GameManager.control.playerData, so ammo, keys, health and owned items are read and written there
 * rather than on this component. A shared `delay` timestamp gates most actions, so using, healing,
 * firing, reloading and swinging the bat block one another. Awake caches the animator and audio
 * sources that the later callbacks index into.
 */
using System.Collections;
using System.Collections.Generic;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(Animator))]
public class Player2D : MonoBehaviour
{
    /// <summary>
    /// Start rotation for the Slerp in Aim. It is not reset when aiming stops, so the next aim
    /// eases in from the last aimed angle.
    /// </summary>
    private Quaternion lastRot = Quaternion.identity;

    /// <summary>
    /// Cached in Awake. RequireComponent guarantees an Animator exists to fetch.
    /// </summary>
    private Animator anim;

    [Header("Prefabs")]
    public GameObject laserPrefab;
    public GameObject shotLaserPrefab;
    public GameObject hitPrefab;
    /// <summary>
    /// Spawned as a floating speech bubble for pickup names and door messages, then destroyed after
    /// 6 seconds.
    /// </summary>
    public GameObject textPrefab;
    public GameObject enemyHitPrefab;

    [Header("Gun And Item Information")]
    public Gun gun;
    /// <summary>
    /// Read only by the debug line drawn in Aim.
    /// </summary>
    public float aimOffsetY;
    /// <summary>
    /// Muzzle point. Bullets and the muzzle flash spawn here.
    /// </summary>
    public Transform shot;
    public GameObject laser;
    /// <summary>
    /// Used by the footstep ground ray and by the bat rays in Hit.
    /// </summary>
    public LayerMask layerMask;
    /// <summary>
    /// Recoil angle in degrees, added to the aim angle in Aim. Fire raises it and Update moves it
    /// one degree per frame back toward 0. For example, with spreadPerShot 6 a shot adds 3 to 6,
    /// which is gone again within 6 frames.
    /// </summary>
    public float shotOffset;
    /// <summary>
    /// Scales the mouse position only in Aim's debug line.
    /// </summary>
    public float mouseMultiplier = 1f;
    /// <summary>
    /// True while Aim runs, so UpdateCamera is called only on the frames where aiming starts or
    /// stops.
    /// </summary>
    public bool aiming;

    [Header("Item Information")]
    public Transform arms;
    /// <summary>
    /// Index 0 is the candle, 1 the gun and 2 the medkit, matching the ownership checks in Equip.
    /// </summary>
    public Transform[] items;
    public int equipped;

    [Header("Interaction Information")]
    public List<Item> pickups;
    public List<Interactable> interactions;
    public List<Note> notes;
    /// <summary>
    /// Object currently carried. `throwable` is the one in reach that can be picked up.
    /// </summary>
    public Throwable thrower;
    public Throwable throwable;
    /// <summary>
    /// Last door trigger entered. Any door exit clears it.
    /// </summary>
    public Door openableDoor;
    /// <summary>
    /// Time.time value before which most actions are refused. Each action pushes it forward.
    /// </summary>
    public float delay;

    [Header("Sound Settings")]
    private AudioSource[] audioSources;
    public AudioClip[] itemSounds;
    public AudioClip[] noteSounds;
    public AudioClip[] dialogSounds;
    public AudioClip[] footstepSounds;
    public AudioClip hitSound;

    private void Awake()
    {
        // Fetched in Awake so the arrays exist before Start or any trigger callback uses them.
        audioSources = GetComponents<AudioSource>();
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        // Registers this object as the player before any load handling runs.
        GameManager.control.player = gameObject;
        // Only while a save is loading does the stored position override the scene position.
        if (GameManager.control.loading) transform.position = GameManager.control.playerPos;
        // A gun index of -1 means no gun is owned, so `gun` keeps its inspector value.
        if (GameManager.control.playerData.gun >= 0) gun = GameManager.control.guns[GameManager.control.playerData.gun];
    }

    private void Update()
    {
        // A timeScale of zero is treated as paused, and every input is ignored.
        if (Time.timeScale == 0f) return;
        // Crawling replaces all standing actions: no aiming, throwing, healing or bat.
        if (!GetComponent<CharacterController2D>().crawling)
        {
            UpdateStand();
        }
        else
        {
            UpdateCrawl();
        }

        // Recoil decays by a fixed amount per frame, so how fast it settles depends on the frame
        // rate.
        if (shotOffset > 0f)
        {
            shotOffset = Mathf.Max(shotOffset - 1f, 0f);
        }
        else if (shotOffset < 0f)
        {
            shotOffset = Mathf.Min(shotOffset + 1f, 0f);
        }

        // A Use press serves only one category, in this priority: pickups, then a door, then
        // interactables, then notes. The loops run backwards because Use, Interact and Read remove
        // the entry from the list being walked.
        if (Input.GetButtonDown("Use") && pickups.Count > 0 && delay < Time.time)
        {
            for (int i = pickups.Count - 1; i >= 0; i--)
            {
                Use(pickups[i]);
            }
            delay = Time.time + 0.5f;
        }
        else if (Input.GetButtonDown("Use") && openableDoor != null && delay < Time.time)
        {
            // The door counts as locked for the player when it is locked and the matching key type
            // (normal or special) is below one. `&&` binds tighter than `||`, so each half is one
            // key type.
            if (openableDoor.locked && GameManager.control.playerData.keys < 1 && !openableDoor.special || openableDoor.locked && GameManager.control.playerData.specialKeys < 1 && openableDoor.special)
            {
                // The bubble spawns 3 units above the door, plays its fade animation and is
                // destroyed after 6 seconds.
                GameObject text = Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0f, 3f), openableDoor.transform.rotation);
                text.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's Locked.";
                text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(text, 6f);
            }
            else if (openableDoor.disabled)
            {
                GameObject text = Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0f, 3f), openableDoor.transform.rotation);
                text.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's blocked from the other side.";
                text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(text, 6f);
            }
            else if (openableDoor.requireDeadBoss && GameManager.control.bosses.Count > 0)
            {
                GameObject text = Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0f, 3f), openableDoor.transform.rotation);
                text.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Kill the boss first.";
                text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(text, 6f);
            }
            // Reached after any of the messages too. Whether a locked, disabled or boss-gated door
            // actually opens is decided inside Door.Open. No key count changes here.
            openableDoor.Open(false);
            delay = Time.time + 0.5f;
        }
        else if (Input.GetButtonDown("Use") && interactions.Count > 0 && delay < Time.time)
        {
            // Backwards because Interact removes each entry from `interactions`.
            for (int j = interactions.Count - 1; j >= 0; j--)
            {
                Interact(interactions[j]);
            }
            delay = Time.time + 0.5f;
        }
        else if (Input.GetButtonDown("Use") && notes.Count > 0 && delay < Time.time)
        {
            // Backwards because Read removes each entry from `notes`.
            for (int k = notes.Count - 1; k >= 0; k--)
            {
                Read(notes[k]);
            }
            delay = Time.time + 0.5f;
        }
    }

    private void UpdateStand()
    {
        // Number keys select items 0 to 2. Equip ignores items the player does not own.
        if (Input.GetKeyDown("1"))
        {
            Equip(0);
        }
        else if (Input.GetKeyDown("2"))
        {
            Equip(1);
        }
        else if (Input.GetKeyDown("3"))
        {
            Equip(2);
        }
        // One wheel notch gives an axis value around ±0.1, so ×10 cast to int gives a step of ±1.
        // For example, equipped 1 with +0.1 tries Equip(2). Only the upper bound is checked here.
        // An index of -1 falls through Equip's checks and does nothing.
        if (Mathf.Abs(Input.GetAxisRaw("Mouse ScrollWheel")) > 0f && items.Length - 1 >= equipped + (int)(Input.GetAxisRaw("Mouse ScrollWheel") * 10f))
        {
            Equip(equipped + (int)(Input.GetAxisRaw("Mouse ScrollWheel") * 10f));
        }
        // Picking up turns off gravity and every collider, so the carried object neither falls nor
        // pushes against the player.
        if (throwable != null && Input.GetButtonDown("Use"))
        {
            thrower = throwable;
            thrower.GetComponent<Rigidbody2D>().gravityScale = 0f;
            anim.SetBool("Holding", true);
            anim.SetBool("Heavy", throwable.heavy);
            foreach (Collider2D col in thrower.GetComponents<Collider2D>())
            {
                col.enabled = false;
            }
            thrower.GetComponent<Rigidbody2D>().angularVelocity = 0f;
        }
        else if (thrower != null)
        {
            // Held at arm height, or 1 unit higher for heavy objects. X is locked to the player
            // every frame.
            Vector3 position = (!thrower.heavy) ? arms.transform.position : (arms.transform.position + new Vector3(0f, 1f));
            position.x = transform.position.x;
            thrower.transform.position = position;
            // -1 matches none of Equip's cases, so this call leaves the equipped item unchanged.
            Equip(-1);
            // The throw can only be aimed and released while Aim is held, or always when
            // click-to-aim is disabled.
            if (Input.GetButton("Aim") || GameManager.control.settings.disableClickToAim)
            {
                // The camera renders into a texture smaller than the screen, so the mouse position
                // is scaled into texture pixels first. For example, a 1920-wide screen with a
                // 480-wide texture gives scaleX 4, and mouse x 960 becomes 240. This requires
                // Camera.main.targetTexture to be set.
                float scaleX = (float)Screen.width / Camera.main.targetTexture.width;
                float scaleY = (float)Screen.height / Camera.main.targetTexture.height;
                Vector2 direction = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x / scaleX, Input.mousePosition.y / scaleY, 1f)) - arms.position;
                float angle = Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
                // Heavy objects stay unrotated, but the throw direction below still follows
                // `angle`.
                if (!thrower.heavy)
                {
                    arms.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                    thrower.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                }
                else
                {
                    arms.transform.rotation = Quaternion.identity;
                    thrower.transform.rotation = Quaternion.identity;
                }
                // The facing sign (player localScale.x) is copied into both axes of the arms and
                // the held object.
                Vector3 localScale = arms.transform.localScale;
                localScale.x = transform.localScale.x;
                localScale.y = transform.localScale.x;
                arms.transform.localScale = localScale;
                thrower.transform.localScale = localScale;
                Cursor.visible = false;
                Debug.DrawRay(thrower.transform.position, Quaternion.Euler(0f, 0f, angle) * Vector2.right * 20f);
                Rigidbody2D body = thrower.GetComponent<Rigidbody2D>();
                // Releasing restores gravity, applies 5000 units of force along the aim angle,
                // re-enables colliders and lets go.
                if (Input.GetButtonDown("Fire1"))
                {
                    body.gravityScale = 1f;
                    body.AddForce(Quaternion.Euler(0f, 0f, angle) * Vector2.right * 5000f);
                    foreach (Collider2D col in thrower.GetComponents<Collider2D>())
                    {
                        col.enabled = true;
                    }
                    thrower = null;
                }
            }
        }
        else
        {
            // This branch runs only when nothing is carried and nothing was just picked up.
            anim.SetBool("Holding", false);
        }
        // Healing needs the medkit equipped, health below 100, a heal charge, and more than 0.5 s
        // since `delay`. Setting `delay` to now keeps the next heal 0.5 s away.
        if (Input.GetButtonDown("Fire1") && GameManager.control.playerData.health < 100 && GameManager.control.playerData.healAmmo > 0 && equipped == 2 && delay + 0.5f < Time.time)
        {
            anim.SetTrigger("Use");
            GameManager.control.playerData.health += GameManager.control.difficulty.healthPerHeal;
            // Without the cap, health may exceed 100. For example, 80 + 30 becomes 110, or 100
            // when capped.
            if (GameManager.control.difficulty.useHealthCap && GameManager.control.playerData.health > 100) GameManager.control.playerData.health = 100;
            GameManager.control.playerData.healAmmo--;
            delay = Time.time;
        }
        // Aiming needs the gun equipped and either Aim held, or click-to-aim disabled with the
        // game unpaused and no note open.
        if (Input.GetButton("Aim") && equipped == 1 || (GameManager.control.settings.disableClickToAim && equipped == 1 && !GameManager.gui.GetComponent<PauseMenuManager>().IsPaused && !GameManager.gui.note.activeSelf))
        {
            if (!aiming) GameManager.gui.UpdateCamera(1);
            Aim();
            // Semi-automatic guns fire once per press and automatic guns on every frame Fire1 is
            // held. Both are limited to 1/fireRate seconds between shots, for example 0.1 s at
            // fireRate 10.
            if (Input.GetButtonDown("Fire1") && GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] > 0 && delay < Time.time && gun.type == Gun.GunType.SemiAutomatic)
            {
                Fire();
                GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]--;
                delay = Time.time + 1f / gun.fireRate;
            }
            else if (Input.GetButton("Fire1") && GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] > 0 && delay < Time.time && gun.type == Gun.GunType.Automatic)
            {
                Fire();
                GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]--;
                delay = Time.time + 1f / gun.fireRate;
            }
            else if (Input.GetButtonDown("Fire1") && delay < Time.time)
            {
                PlaySound(gun.noAmmoSound);
                delay = Time.time + 1f / gun.fireRate;
            }
        }
        else
        {
            // Leaving aim resets the arms, shows the cursor and hides the gun model, so the gun is
            // visible only while aiming.
            if (aiming) GameManager.gui.UpdateCamera(0);
            aiming = false;
            arms.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            Vector3 localScale = arms.transform.localScale;
            localScale.x = 1f;
            localScale.y = 1f;
            arms.transform.localScale = localScale;
            items[1].gameObject.SetActive(false);
            Cursor.visible = true;
            anim.SetBool("Aiming", false);
        }
        // The bat is used with Middle Mouse whatever item is equipped, as long as it is owned.
        if (Input.GetButtonDown("Middle Mouse") && delay < Time.time && GameManager.control.playerData.hasBat)
        {
            Hit();
            delay = Time.time + 0.5f;
        }
        // The lockout covers a full reload even when fewer rounds go in. Per-bullet guns with
        // ammoPerClip 6 and reloadTime 0.5 block for 3 s.
        if (Input.GetButtonDown("Reload") && delay < Time.time && equipped == 1 && GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] < gun.ammoPerClip && GameManager.control.playerData.ammo[GameManager.control.playerData.gun] > 0)
        {
            StartCoroutine(Reload());
            delay = Time.time + ((!gun.reloadPerBullet) ? gun.reloadTime : (gun.ammoPerClip * gun.reloadTime));
        }
    }

    private void UpdateCrawl()
    {
        // Crawling switches to the candle every frame, if it is owned.
        Equip(0);
        // Facing follows horizontal velocity. At zero velocity the facing is kept.
        if (GetComponent<Rigidbody2D>().velocity.x < 0f)
        {
            Vector3 localScale = transform.localScale;
            localScale.x = -1f;
            transform.localScale = localScale;
        }
        else if (GetComponent<Rigidbody2D>().velocity.x > 0f)
        {
            Vector3 localScale = transform.localScale;
            localScale.x = 1f;
            transform.localScale = localScale;
        }
        // Crawling drops a carried object in place, restoring gravity and colliders without any
        // throw force.
        if (thrower == null) return;
        thrower.GetComponent<Rigidbody2D>().gravityScale = 1f;
        foreach (Collider2D col in thrower.GetComponents<Collider2D>())
        {
            col.enabled = true;
        }
        thrower = null;
    }

    /// <summary>
    /// Damage is ignored once health is 0 or below, so the death coroutine starts only once.
    /// </summary>
    public void Damage(int damage)
    {
        if (GameManager.control.playerData.health > 0)
        {
            GameManager.control.screenShake = 1f;
            GameManager.control.playerData.health -= damage;
            if (GameManager.control.playerData.health <= 0)
            {
                StartCoroutine(GameManager.control.Die());
                GameManager.control.screenShake = 3f;
            }
        }
    }

    public void PlaySound(AudioClip sound)
    {
        // Pitch varies ±15% and scales with timeScale, so slow motion lowers it. Using one source
        // means a new sound cuts off the previous one.
        audioSources[0].pitch = Random.Range(0.85f, 1.15f) * Time.timeScale;
        audioSources[0].clip = sound;
        audioSources[0].Play();
    }

    public void FootStep()
    {
        audioSources[1].pitch = Random.Range(0.85f, 1.15f) * Time.timeScale;
        // The default clip comes from the current sound area's index. A FootstepSoundOverride on
        // the ground within 0.5 units below replaces it.
        audioSources[1].clip = footstepSounds[SoundManager.sound.soundIndex];
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 0.5f, layerMask);
        if (hit.collider != null && hit.collider.GetComponent<FootstepSoundOverride>() != null)
        {
            audioSources[1].clip = footstepSounds[hit.collider.GetComponent<FootstepSoundOverride>().id];
        }
        audioSources[1].Play();
    }

    private void Interact(Interactable interaction)
    {
        // Sprite 2 marks an interactable as used. Sprites 0 and 1 are its normal and in-reach
        // looks, set by the trigger callbacks.
        interaction.GetComponent<SpriteRenderer>().sprite = interaction.sprites[2];
        if (interaction.GetComponent<DialogGenerator>() != null) interaction.GetComponent<DialogGenerator>().StartDialog();
        interaction.onInteract.Invoke();
        // Removed so it fires once per visit. Entering its trigger again adds it back if it is
        // enabled.
        interactions.Remove(interaction);
        if (interaction.GetComponent<DialogGenerator>() != null)
        {
            PlaySound(dialogSounds[interaction.sound]);
        }
        else
        {
            PlaySound(itemSounds[interaction.sound]);
        }
        // Progress is saved after every interaction.
        GameManager.control.Save(false);
    }

    /// <summary>
    /// Applies an item's effect by its id. Ammo slots share their index with the gun index in
    /// playerData.gun. Gun pickups select that gun and equip it. An unmatched id still goes through
    /// the shared sound, bubble, removal and save steps below.
    /// </summary>
    private void Use(Item item)
    {
        if (item.id == 0)
        {
            GameManager.control.playerData.keys++;
        }
        else if (item.id == 1)
        {
            GameManager.control.playerData.specialKeys++;
        }
        else if (item.id == 2)
        {
            GameManager.control.playerData.ammo[0] += 16;
            GameManager.control.playerData.ammo[2] += 24;
            GameManager.control.playerData.ammo[3] += 12;
        }
        else if (item.id == 3)
        {
            GameManager.control.playerData.healAmmo++;
        }
        else if (item.id == 4)
        {
            GameManager.control.playerData.healAmmo += 2;
        }
        else if (item.id == 5)
        {
            GameManager.control.playerData.hasCandle = true;
            Equip(0);
        }
        else if (item.id == 6)
        {
            GameManager.control.playerData.gun = 0;
            GameManager.control.playerData.ammo[0] += 16;
            Equip(1);
        }
        else if (item.id == 7)
        {
            GameManager.control.playerData.hasMedkit = true;
            Equip(2);
        }
        else if (item.id == 8)
        {
            GameManager.control.playerData.hasBat = true;
        }
        else if (item.id == 9)
        {
            GameManager.control.playerData.gun = 1;
            GameManager.control.playerData.ammo[1] += 18;
            Equip(1);
        }
        else if (item.id == 10)
        {
            GameManager.control.playerData.gun = 2;
            GameManager.control.playerData.ammo[2] += 24;
            Equip(1);
        }
        else if (item.id == 11)
        {
            GameManager.control.playerData.gun = 3;
            GameManager.control.playerData.ammo[3] += 36;
            Equip(1);
        }
        else if (item.id == 12)
        {
            GameManager.control.playerData.gun = 4;
            GameManager.control.playerData.ammo[4] += 14;
            Equip(1);
        }
        else if (item.id == 13)
        {
            GameManager.control.playerData.ammo[1] += 18;
            GameManager.control.playerData.ammo[4] += 18;
        }
        else if (item.id == 14)
        {
            GameManager.control.playerData.ammo[0] += 16;
            GameManager.control.playerData.ammo[2] += 24;
            GameManager.control.playerData.ammo[3] += 12;
            GameManager.control.playerData.ammo[1] += 18;
            GameManager.control.playerData.ammo[4] += 18;
        }
        else if (item.id == 15)
        {
            GameManager.control.playerData.gun = 5;
            GameManager.control.playerData.ammo[5] += 200;
            Equip(1);
        }
        else if (item.id == 16)
        {
            GameManager.control.playerData.gun = 6;
            GameManager.control.playerData.ammo[6] += 20;
            Equip(1);
        }
        else if (item.id == 17)
        {
            // Adds three clips to every ammo slot, for example +24 for a gun with ammoPerClip 8.
            // guns needs at least as many entries as ammo.
            for (int i = 0; i < GameManager.control.playerData.ammo.Length; i++) GameManager.control.playerData.ammo[i] += GameManager.control.guns[i].ammoPerClip * 3;
        }

        PlaySound(itemSounds[item.sound]);
        GameObject text = Instantiate(textPrefab, item.transform.position + new Vector3(0f, 3f), transform.rotation);
        text.GetComponent<SpeechBubble>().text.text = item.itemName;
        text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
        Destroy(text, 6f);
        pickups.Remove(item);
        if (item.destroyOnPickup)
        {
            // If the item is not destroyed, it stays in the world with its used sprite and is
            // flagged disabled, so the trigger callbacks skip it from then on.
            DestroyImmediate(item.gameObject);
        }
        else
        {
            item.GetComponent<SpriteRenderer>().sprite = item.sprites[2];
            item.disabled = true;
        }
        // Progress is saved after every pickup.
        GameManager.control.Save(false);
    }

    private void Read(Note note)
    {
        // The note id selects the sound, so noteSounds needs an entry for each id used.
        PlaySound(noteSounds[note.id]);
        Debug.Log("activating note");
        GameManager.gui.OpenNote(note.title, note.body, note.id);
        GameManager.control.Save(false);
        notes.Remove(note);
        // The note returns to its normal sprite and keeps no used flag, so entering its trigger
        // again makes it readable again.
        note.GetComponent<SpriteRenderer>().sprite = note.sprites[0];
        Debug.Log("activated note");
    }

    private void Aim()
    {
        aiming = true;
        items[1].gameObject.SetActive(true);
        anim.SetBool("Aiming", true);
        // Debug-only line built from the main camera's first child camera. It has no effect on
        // play.
        Debug.DrawLine(arms.transform.position, new Vector3(Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1f)).x - transform.position.x, Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1f)).y - transform.position.y - aimOffsetY));
        float scaleX = (float)Screen.width / Camera.main.targetTexture.width;
        float scaleY = (float)Screen.height / Camera.main.targetTexture.height;
        // Same conversion from screen to render texture as the throw aim in UpdateStand.
        Vector2 direction = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x / scaleX, Input.mousePosition.y / scaleY, 1f)) - arms.position;
        float angle = Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
        // Each frame the arm moves 20% of the way from the last rotation toward the mouse angle
        // plus recoil. Recoil is signed by facing. For example, from 0° toward 30° the first frame
        // gives about 6°.
        arms.transform.rotation = Quaternion.Slerp(lastRot, Quaternion.Euler(0f, 0f, angle + shotOffset * transform.localScale.x), 0.2f);
        lastRot = arms.transform.rotation;
        Vector3 localScale = arms.transform.localScale;
        localScale.x = transform.localScale.x;
        localScale.y = transform.localScale.x;
        arms.transform.localScale = localScale;
        Cursor.visible = false;
        Debug.DrawRay(shot.position, Quaternion.Euler(0f, 0f, angle) * Vector2.right * 20f);
    }

    private void Fire()
    {
        GameManager.control.screenShake = 0.7f;
        // The flash is parented to the muzzle and placed 1 unit closer in z. A random y scale,
        // possibly negative, varies and mirrors it.
        GameObject muzzleFlash = Instantiate(gun.muzzleFlashPrefab, shot.position + new Vector3(0f, 0f, -1f), shot.rotation, shot);
        muzzleFlash.transform.localScale = new Vector3(Random.Range(0.7f, 1.3f), Random.Range(-1.3f, 1.3f), 1f);
        // Each pellet gets its own random spread of ±gun.spread degrees around the arm rotation,
        // is pushed along its local x by bulletVelocity, and retriggers the fire animation and
        // sound.
        for (int i = 0; i < gun.bulletAmount; i++)
        {
            anim.SetTrigger("Fire");
            audioSources[2].pitch = Random.Range(1f, 1.1f) * Time.timeScale;
            audioSources[2].clip = gun.shotSound;
            audioSources[2].Play();
            Quaternion rotation = arms.rotation;
            rotation *= Quaternion.Euler(0f, 0f, Random.Range(-gun.spread, gun.spread));
            GameObject bullet = Instantiate(gun.bulletPrefab, shot.position, rotation);
            bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(gun.bulletVelocity, 0f));
            // Every Enemy within 20 units of a point 2 units above the player gets its cooldown
            // set to 600. This is done once per pellet.
            foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position + new Vector3(0f, 2f, 0f), 20f))
            {
                if (col.GetComponent<Enemy>() != null)
                {
                    col.GetComponent<Enemy>().cooldown = 600;
                }
            }
        }
        if (gun.bulletCasingPrefab != null)
        {
            // The casing is parented under the environment loader with world position kept, then
            // pushed back and up. The upward part is scaled by the arm's y scale, so it follows
            // facing.
            GameObject casing = Instantiate(gun.bulletCasingPrefab, GameManager.control.environmentLoader.transform, true);
            casing.transform.position = items[1].position;
            casing.transform.rotation = arms.transform.rotation;
            casing.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(-75, -125), Random.Range(50, 250) * arms.transform.localScale.y));
        }
        // Recoil grows once per Fire call, not per pellet, by half to all of spreadPerShot.
        shotOffset += Random.Range(gun.spreadPerShot / 2f, gun.spreadPerShot);
    }

    private IEnumerator Reload()
    {
        Debug.Log("Reloading");
        if (gun.reloadPerBullet)
        {
            // Rounds to load: the free clip space, capped by the reserve. With a clip of 6, 2
            // loaded and 3 in reserve, that is min(3, 4) = 3. With 10 in reserve it is 4.
            int count = (GameManager.control.playerData.ammo[GameManager.control.playerData.gun] < gun.ammoPerClip) ? Mathf.Min(GameManager.control.playerData.ammo[GameManager.control.playerData.gun], gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]) : (gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]);
            if (gun.clipPrefab != null)
            {
                // One clip object is ejected for each round loaded.
                for (int i = 0; i < count; i++)
                {
                    GameObject clip = Instantiate(gun.clipPrefab, GameManager.control.environmentLoader.transform, true);
                    clip.transform.position = items[1].position + new Vector3(-0.3f * transform.localScale.x, 0f);
                    clip.transform.rotation = arms.transform.rotation * Quaternion.Euler(0f, 0f, 90f);
                    clip.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(75, 125), Random.Range(25, 75)));
                }
            }
            PlaySound(gun.startReloadSound);
            // Each round waits reloadTime, then moves one round from reserve to clip. One extra
            // wait precedes the end sound.
            for (int j = 0; j < count; j++)
            {
                yield return new WaitForSeconds(gun.reloadTime);
                PlaySound(gun.reloadSound);
                GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]++;
                GameManager.control.playerData.ammo[GameManager.control.playerData.gun]--;
            }
            yield return new WaitForSeconds(gun.reloadTime);
            PlaySound(gun.endReloadSound);
            yield break;
        }
        if (gun.clipPrefab != null)
        {
            GameObject clip = Instantiate(gun.clipPrefab, GameManager.control.environmentLoader.transform, true);
            clip.transform.position = items[1].position + new Vector3(-0.3f * transform.localScale.x, 0f);
            clip.transform.rotation = arms.transform.rotation * Quaternion.Euler(0f, 0f, 90f);
            clip.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(75, 125), Random.Range(25, 75)));
        }
        PlaySound(gun.reloadSound);
        // With discardBullets, the clip is refilled from reserve and the rounds left in it are
        // lost. Otherwise the clip is topped up. For clip 12, 5 loaded and 20 in reserve: discard
        // gives a clip of 12 and reserve 8; no discard gives amount 7, a clip of 12 and reserve
        // 13.
        int amount = GameManager.control.difficulty.discardBullets ? ((GameManager.control.playerData.ammo[GameManager.control.playerData.gun] < gun.ammoPerClip) ? GameManager.control.playerData.ammo[GameManager.control.playerData.gun] : gun.ammoPerClip) : ((GameManager.control.playerData.ammo[GameManager.control.playerData.gun] < gun.ammoPerClip) ? Mathf.Min(GameManager.control.playerData.ammo[GameManager.control.playerData.gun], gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]) : (gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]));
        // `amount` is fixed before the wait and applied after it, so the clip changes only when
        // the reload finishes.
        yield return new WaitForSeconds(gun.reloadTime);
        GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] = ((!GameManager.control.difficulty.discardBullets) ? (GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] + amount) : amount);
        GameManager.control.playerData.ammo[GameManager.control.playerData.gun] -= amount;
    }

    private void Equip(int id)
    {
        // Switches only to owned items. Any other id, including -1 or 3 and above, changes
        // nothing.
        if ((id == 0 && GameManager.control.playerData.hasCandle) || (id == 1 && GameManager.control.playerData.gun > -1) || (id == 2 && GameManager.control.playerData.hasMedkit))
        {
            anim.SetInteger("Equipped", id);
            anim.SetInteger("Gun", GameManager.control.playerData.gun);
            if (GameManager.control.playerData.gun >= 0) gun = GameManager.control.guns[GameManager.control.playerData.gun];
            equipped = id;
            // Every item model is hidden before the chosen one is shown, so exactly one is active
            // after a switch.
            foreach (Transform item in items)
            {
                item.gameObject.SetActive(false);
            }
            GameManager.gui.UpdateItem(id);
            items[id].gameObject.SetActive(true);
        }
    }

    private void Hit()
    {
        anim.SetTrigger("Hit");
        // Casts 27 rays of length 2 from 1 unit above the player. `rotation` is updated at the end
        // of each pass, so the first two rays point straight up. Facing right, the rays then step
        // 5° at a time down to -35°. Facing left, they mirror from 90° to 215°.
        Quaternion rotation = Quaternion.Euler(0f, 0f, 90f);
        for (float angle = 0f; angle > -135f; angle -= 5f)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position + new Vector3(0f, 1f), rotation * Vector2.right, 2f, layerMask);
            // Each ray that hits applies its effect on its own, so a target crossed by several
            // rays is pushed and damaged several times.
            if (hit.collider != null)
            {
                PlaySound(hitSound);
                // A rigidbody is pushed along the ray at the hit point, whatever else the collider
                // is.
                if (hit.collider.GetComponent<Rigidbody2D>() != null)
                {
                    hit.collider.GetComponent<Rigidbody2D>().AddForceAtPosition(rotation * Vector2.right * 100f, hit.point);
                }
                Debug.DrawLine(transform.position + new Vector3(0f, 1f), hit.point, Color.green, 1f);
                if (hit.collider.GetComponent<Enemy>() != null)
                {
                    hit.collider.GetComponent<Enemy>().Damage(1);
                }
                else if (hit.collider.GetComponent<Boss>() != null)
                {
                    hit.collider.GetComponent<Boss>().Damage(2);
                }
                else if (hit.collider.GetComponent<DeadBoss>() != null)
                {
                    StartCoroutine(hit.collider.GetComponent<DeadBoss>().Die(true));
                }
                else if (hit.collider.GetComponent<EnemyBullet>() != null)
                {
                    // The bullet's velocity is set along the player's up direction at the bullet's
                    // speed before its Die is called.
                    hit.collider.GetComponent<EnemyBullet>().rb.velocity = (transform.rotation * Vector2.up * hit.collider.GetComponent<EnemyBullet>().speed);
                    hit.collider.GetComponent<EnemyBullet>().Die();
                }
                else if (hit.collider.GetComponent<Destroyable>() != null)
                {
                    hit.collider.GetComponent<Destroyable>().Damage(10);
                }
                else if (hit.collider.tag == "Head")
                {
                    hit.collider.transform.parent.GetComponent<Enemy>().Damage(3);
                }
            }
            else
            {
                Debug.DrawRay(transform.position + new Vector3(0f, 1f), rotation * Vector2.right * 2f, Color.red, 1f);
            }
            rotation = Quaternion.Euler(0f, 0f, 90f + angle * (int)transform.localScale.x);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the first matching component is handled, in this order. An in-reach object switches
        // to sprite 1.
        if (collision.GetComponent<Item>() && !collision.GetComponent<Item>().disabled)
        {
            Item item = collision.GetComponent<Item>();
            pickups.Add(item);
            item.GetComponent<SpriteRenderer>().sprite = item.sprites[1];
        }
        else if (collision.GetComponent<SoundArea>())
        {
            SoundArea soundArea = collision.GetComponent<SoundArea>();
            // Entering a sound area switches the music clip and blends the mixer snapshot over 0.1
            // s. These sounds are not undone on exit.
            StartCoroutine(SoundManager.sound.UpdateSound(soundArea.clipIndex));
            soundArea.snapshot.TransitionTo(0.1f);
        }
        else if (collision.GetComponent<Door>())
        {
            Door door = collision.GetComponent<Door>();
            door.GetComponent<SpriteRenderer>().sprite = door.sprites[1];
            // Only one door is tracked. The most recently entered door replaces any earlier one.
            openableDoor = door;
        }
        else if (collision.GetComponent<Interactable>())
        {
            Interactable interactable = collision.GetComponent<Interactable>();
            if (interactable.enabled)
            {
                interactions.Add(interactable);
                interactable.GetComponent<SpriteRenderer>().sprite = interactable.sprites[1];
            }
        }
        else if (collision.GetComponent<Throwable>())
        {
            // The most recently entered throwable becomes the one that Use picks up.
            throwable = collision.GetComponent<Throwable>();
            throwable.GetComponent<SpriteRenderer>().sprite = throwable.sprites[1];
        }
        else if (collision.GetComponent<Note>())
        {
            Note note = collision.GetComponent<Note>();
            notes.Add(note);
            note.GetComponent<SpriteRenderer>().sprite = note.sprites[1];
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Disabled items are skipped here, so a used item keeps its used sprite.
        if (collision.GetComponent<Item>() && !collision.GetComponent<Item>().disabled)
        {
            Item item = collision.GetComponent<Item>();
            pickups.Remove(item);
            item.GetComponent<SpriteRenderer>().sprite = item.sprites[0];
        }
        else if (collision.GetComponent<Door>())
        {
            Door door = collision.GetComponent<Door>();
            door.GetComponent<SpriteRenderer>().sprite = door.sprites[0];
            // Cleared on any door exit, even if another door is still overlapped.
            openableDoor = null;
        }
        else if (collision.GetComponent<Interactable>())
        {
            Interactable interactable = collision.GetComponent<Interactable>();
            interactions.Remove(interactable);
            interactable.GetComponent<SpriteRenderer>().sprite = interactable.sprites[0];
            // Walking away from a talker ends the dialog, closes the answer choices and clears the
            // NPC-talking flag.
            if (interactable.GetComponent<DialogGenerator>())
            {
                interactable.GetComponent<DialogGenerator>().StopDialog();
                GameManager.gui.CloseDialogAnswers();
                GameManager.control.talkingToNpc = false;
            }
        }
        else if (collision.GetComponent<Throwable>())
        {
            // Fetched again so the object leaving gets its normal sprite, then the slot is
            // emptied.
            throwable = collision.GetComponent<Throwable>();
            throwable.GetComponent<SpriteRenderer>().sprite = throwable.sprites[0];
            throwable = null;
        }
        else if (collision.GetComponent<Note>())
        {
            Note note = collision.GetComponent<Note>();
            notes.Remove(note);
            note.GetComponent<SpriteRenderer>().sprite = note.sprites[0];
            // Walking away from a note also closes it on screen.
            GameManager.gui.CloseNote();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Bumping a door faster than 0.5 runs the same lock checks and Open call as the Use
        // button, with no `delay` gate.
        if (collision.collider.GetComponent<Door>() != null && collision.relativeVelocity.magnitude > 0.5)
        {
            Door door = collision.collider.GetComponent<Door>();
            if (door.locked && GameManager.control.playerData.keys < 1 && !door.special || door.locked && GameManager.control.playerData.specialKeys < 1 && door.special)
            {
                GameObject text = Instantiate(textPrefab, door.transform.position + new Vector3(0f, 3f), door.transform.rotation);
                text.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's locked.";
                text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(text, 6f);
            }
            else if (door.disabled)
            {
                GameObject text = Instantiate(textPrefab, door.transform.position + new Vector3(0f, 3f), door.transform.rotation);
                text.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's blocked from the other side.";
                text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(text, 6f);
            }
            else if (door.requireDeadBoss && GameManager.control.bosses.Count > 0)
            {
                GameObject text = Instantiate(textPrefab, door.transform.position + new Vector3(0f, 3f), door.transform.rotation);
                text.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Kill the boss first.";
                text.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(text, 6f);
            }
            door.Open(false);
        }
        // A vertical relative speed above 20 is dealt as damage, truncated to int. For example,
        // 27.8 deals 27.
        if (collision.relativeVelocity.y > 20f)
        {
            Damage((int)collision.relativeVelocity.y);
        }
    }
}
