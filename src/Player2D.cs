using System;
using System.Collections;
using System.Collections.Generic;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(Animator))]
public class Player2D : MonoBehaviour
{
    private Quaternion lastRot = Quaternion.identity;

    private Animator anim;

    [Header("Prefabs")]
    public GameObject laserPrefab;
    public GameObject shotLaserPrefab;
    public GameObject hitPrefab;
    public GameObject textPrefab;
    public GameObject enemyHitPrefab;

    [Header("Gun And Item Information")]
    public Gun gun;
    public float aimOffsetY;
    public Transform shot;
    public GameObject laser;
    public LayerMask layerMask;
    public float shotOffset;
    public float mouseMultiplier = 1f;
    public bool aiming;

    [Header("Item Information")]
    public Transform arms;
    public Transform[] items;
    public int equipped;

    [Header("Interaction Information")]
    public List<Item> pickups;
    public List<Interactable> interactions;
    public List<Note> notes;
    public Throwable thrower;
    public Throwable throwable;
    public Door openableDoor;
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
        audioSources = GetComponents<AudioSource>();
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        GameManager.control.player = gameObject;
        if (GameManager.control.loading) transform.position = GameManager.control.playerPos;
        if (GameManager.control.playerData.gun >= 0) gun = GameManager.control.guns[GameManager.control.playerData.gun];
    }

    private void Update()
    {
        if (Time.timeScale == 0f) return;
        if (!GetComponent<CharacterController2D>().crawling)
        {
            UpdateStand();
        }
        else
        {
            UpdateCrawl();
        }

        if (shotOffset > 0f)
        {
            shotOffset = Mathf.Max(shotOffset - 1f, 0f);
        }
        else if (shotOffset < 0f)
        {
            shotOffset = Mathf.Min(shotOffset + 1f, 0f);
        }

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
            if (openableDoor.locked && GameManager.control.playerData.keys < 1 && !openableDoor.special || openableDoor.locked && GameManager.control.playerData.specialKeys < 1 && openableDoor.special)
            {
                GameObject gameObject = Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0f, 3f), openableDoor.transform.rotation);
                gameObject.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's Locked.";
                gameObject.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(gameObject, 6f);
            }
            else if (openableDoor.disabled)
            {
                GameObject gameObject = Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0f, 3f), openableDoor.transform.rotation);
                gameObject.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's blocked from the other side.";
                gameObject.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(gameObject, 6f);
            }
            else if (openableDoor.requireDeadBoss && GameManager.control.bosses.Count > 0)
            {
                GameObject gameObject = Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0f, 3f), openableDoor.transform.rotation);
                gameObject.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Kill the boss first.";
                gameObject.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(gameObject, 6f);
            }
            openableDoor.Open(false);
            delay = Time.time + 0.5f;
        }
        else if (Input.GetButtonDown("Use") && interactions.Count > 0 && delay < Time.time)
        {
            for (int j = interactions.Count - 1; j >= 0; j--)
            {
                Interact(interactions[j]);
            }
            delay = Time.time + 0.5f;
        }
        else if (Input.GetButtonDown("Use") && notes.Count > 0 && delay < Time.time)
        {
            for (int k = notes.Count - 1; k >= 0; k--)
            {
                Read(notes[k]);
            }
            delay = Time.time + 0.5f;
        }
    }

    private void UpdateStand()
    {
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
        if (Mathf.Abs(Input.GetAxisRaw("Mouse ScrollWheel")) > 0f && items.Length - 1 >= equipped + (int)(Input.GetAxisRaw("Mouse ScrollWheel") * 10f))
        {
            Equip(equipped + (int)(Input.GetAxisRaw("Mouse ScrollWheel") * 10f));
        }
        if (throwable != null && Input.GetButtonDown("Use"))
        {
            thrower = throwable;
            thrower.GetComponent<Rigidbody2D>().gravityScale = 0f;
            anim.SetBool("Holding", true);
            anim.SetBool("Heavy", throwable.heavy);
            Collider2D[] components = thrower.GetComponents<Collider2D>();
            foreach (Collider2D obj in components)
            {
                obj.enabled = false;
            }
            thrower.GetComponent<Rigidbody2D>().angularVelocity = 0f;
        }
        else if (thrower != null)
        {
            Vector3 position = (!thrower.heavy) ? arms.transform.position : (arms.transform.position + new Vector3(0f, 1f));
            position.x = transform.position.x;
            thrower.transform.position = position;
            Equip(-1);
            if (Input.GetButton("Aim") || GameManager.control.settings.disableClickToAim)
            {
                float num = (float)Screen.width / Camera.main.targetTexture.width;
                float num2 = (float)Screen.height / Camera.main.targetTexture.height;
                Vector2 vector = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x / num, Input.mousePosition.y / num2, 1f)) - arms.position;
                float num3 = Mathf.Atan2(vector.y, vector.x);
                float num4 = 57.29578f * num3;
                if (!thrower.heavy)
                {
                    arms.transform.rotation = Quaternion.Euler(0f, 0f, num4);
                    thrower.transform.rotation = Quaternion.Euler(0f, 0f, num4);
                }
                else
                {
                    arms.transform.rotation = Quaternion.identity;
                    thrower.transform.rotation = Quaternion.identity;
                }
                Vector3 localScale = arms.transform.localScale;
                localScale.x = transform.localScale.x;
                localScale.y = transform.localScale.x;
                arms.transform.localScale = localScale;
                thrower.transform.localScale = localScale;
                Cursor.visible = false;
                Debug.DrawRay(thrower.transform.position, Quaternion.Euler(0f, 0f, num4) * Vector2.right * 20f);
                Rigidbody2D component = thrower.GetComponent<Rigidbody2D>();
                if (Input.GetButtonDown("Fire1"))
                {
                    component.gravityScale = 1f;
                    component.AddForce(Quaternion.Euler(0f, 0f, num4) * Vector2.right * 5000f);
                    Collider2D[] components = thrower.GetComponents<Collider2D>();
                    foreach (Collider2D obj2 in components)
                    {
                        obj2.enabled = true;
                    }
                    thrower = null;
                }
            }
        }
        else
        {
            anim.SetBool("Holding", false);
        }
        if (Input.GetButtonDown("Fire1") && GameManager.control.playerData.health < 100 && GameManager.control.playerData.healAmmo > 0 && equipped == 2 && delay + 0.5f < Time.time)
        {
            anim.SetTrigger("Use");
            GameManager.control.playerData.health += GameManager.control.difficulty.healthPerHeal;
            if (GameManager.control.difficulty.useHealthCap && GameManager.control.playerData.health > 100) GameManager.control.playerData.health = 100;
            GameManager.control.playerData.healAmmo--;
            delay = Time.time;
        }
        if (Input.GetButton("Aim") && equipped == 1 || (GameManager.control.settings.disableClickToAim && equipped == 1 && !GameManager.gui.GetComponent<PauseMenuManager>().IsPaused && !GameManager.gui.note.activeSelf))
        {
            if (!aiming) GameManager.gui.UpdateCamera(1);
            Aim();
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
            if (aiming) GameManager.gui.UpdateCamera(0);
            aiming = false;
            arms.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            Vector3 localScale2 = arms.transform.localScale;
            localScale2.x = 1f;
            localScale2.y = 1f;
            arms.transform.localScale = localScale2;
            items[1].gameObject.SetActive(false);
            Cursor.visible = true;
            anim.SetBool("Aiming", false);
        }
        if (Input.GetButtonDown("Middle Mouse") && delay < Time.time && GameManager.control.playerData.hasBat)
        {
            Hit();
            delay = Time.time + 0.5f;
        }
        if (Input.GetButtonDown("Reload") && delay < Time.time && equipped == 1 && GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] < gun.ammoPerClip && GameManager.control.playerData.ammo[GameManager.control.playerData.gun] > 0)
        {
            StartCoroutine(Reload());
            delay = Time.time + ((!gun.reloadPerBullet) ? gun.reloadTime : ((float)gun.ammoPerClip * gun.reloadTime));
        }
    }

    private void UpdateCrawl()
    {
        Equip(0);
        if (GetComponent<Rigidbody2D>().velocity.x < 0f)
        {
            Vector3 localScale = transform.localScale;
            localScale.x = -1f;
            transform.localScale = localScale;
        }
        else if (GetComponent<Rigidbody2D>().velocity.x > 0f)
        {
            Vector3 localScale2 = transform.localScale;
            localScale2.x = 1f;
            transform.localScale = localScale2;
        }
        if (thrower == null) return;
        Rigidbody2D component = thrower.GetComponent<Rigidbody2D>();
        component.gravityScale = 1f;
        Collider2D[] components = thrower.GetComponents<Collider2D>();
        foreach (Collider2D obj in components)
        {
            obj.enabled = true;
        }
        thrower = null;
    }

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
        audioSources[0].pitch = UnityEngine.Random.Range(0.85f, 1.15f) * Time.timeScale;
        audioSources[0].clip = sound;
        audioSources[0].Play();
    }

    public void FootStep()
    {
        audioSources[1].pitch = UnityEngine.Random.Range(0.85f, 1.15f) * Time.timeScale;
        audioSources[1].clip = footstepSounds[SoundManager.sound.soundIndex];
        RaycastHit2D raycastHit2D = Physics2D.Raycast(transform.position, Vector2.down, 0.5f, layerMask);
        if (raycastHit2D.collider != null && raycastHit2D.collider.GetComponent<FootstepSoundOverride>() != null)
        {
            audioSources[1].clip = footstepSounds[raycastHit2D.collider.GetComponent<FootstepSoundOverride>().id];
        }
        audioSources[1].Play();
    }

    private void Interact(Interactable interaction)
    {
        interaction.GetComponent<SpriteRenderer>().sprite = interaction.sprites[2];
        if (interaction.GetComponent<DialogGenerator>() != null) interaction.GetComponent<DialogGenerator>().StartDialog();
        interaction.onInteract.Invoke();
        interactions.Remove(interaction);
        if (interaction.GetComponent<DialogGenerator>() != null)
        {
            PlaySound(dialogSounds[interaction.sound]);
        }
        else
        {
            PlaySound(itemSounds[interaction.sound]);
        }
        GameManager.control.Save(false);
    }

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
            for (int i = 0; i < GameManager.control.playerData.ammo.Length; i++) GameManager.control.playerData.ammo[i] += GameManager.control.guns[i].ammoPerClip * 3;
        }

        PlaySound(itemSounds[item.sound]);
        GameObject gameObject = Instantiate(textPrefab, item.transform.position + new Vector3(0f, 3f), transform.rotation);
        gameObject.GetComponent<SpeechBubble>().text.text = item.itemName;
        gameObject.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
        Destroy(gameObject, 6f);
        pickups.Remove(item);
        if (item.destroyOnPickup)
        {
            DestroyImmediate(item.gameObject);
        }
        else
        {
            item.GetComponent<SpriteRenderer>().sprite = item.sprites[2];
            item.disabled = true;
        }
        GameManager.control.Save(false);
    }

    private void Read(Note note)
    {
        PlaySound(noteSounds[note.id]);
        Debug.Log("activating note");
        GameManager.gui.OpenNote(note.title, note.body, note.id);
        GameManager.control.Save(false);
        notes.Remove(note);
        note.GetComponent<SpriteRenderer>().sprite = note.sprites[0];
        Debug.Log("activated note");
    }

    private void Aim()
    {
        aiming = true;
        items[1].gameObject.SetActive(true);
        anim.SetBool("Aiming", true);
        Debug.DrawLine(arms.transform.position, new Vector3(Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1f)).x - transform.position.x, Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1f)).y - transform.position.y - aimOffsetY));
        float num = (float)Screen.width / Camera.main.targetTexture.width;
        float num2 = (float)Screen.height / Camera.main.targetTexture.height;
        Vector2 vector = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x / num, Input.mousePosition.y / num2, 1f)) - arms.position;
        float num3 = Mathf.Atan2(vector.y, vector.x);
        float num4 = 57.29578f * num3;
        arms.transform.rotation = Quaternion.Slerp(lastRot, Quaternion.Euler(0f, 0f, num4 + shotOffset * transform.localScale.x), 0.2f);
        lastRot = arms.transform.rotation;
        Vector3 localScale = arms.transform.localScale;
        localScale.x = transform.localScale.x;
        localScale.y = transform.localScale.x;
        arms.transform.localScale = localScale;
        Cursor.visible = false;
        Debug.DrawRay(shot.position, Quaternion.Euler(0f, 0f, num4) * Vector2.right * 20f);
    }

    private void Fire()
    {
        GameManager.control.screenShake = 0.7f;
        GameObject gameObject = Instantiate(gun.muzzleFlashPrefab, shot.position + new Vector3(0f, 0f, -1f), shot.rotation, shot);
        gameObject.transform.localScale = new Vector3(UnityEngine.Random.Range(0.7f, 1.3f), UnityEngine.Random.Range(-1.3f, 1.3f), 1f);
        for (int i = 0; i < gun.bulletAmount; i++)
        {
            anim.SetTrigger("Fire");
            audioSources[2].pitch = UnityEngine.Random.Range(1f, 1.1f) * Time.timeScale;
            audioSources[2].clip = gun.shotSound;
            audioSources[2].Play();
            Quaternion quaternion = arms.rotation;
            quaternion *= Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f - gun.spread, gun.spread));
            GameObject gameObject2 = Instantiate(gun.bulletPrefab, shot.position, quaternion);
            gameObject2.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(gun.bulletVelocity, 0f));
            Collider2D[] array = Physics2D.OverlapCircleAll(transform.position + new Vector3(0f, 2f, 0f), 20f);
            foreach (Collider2D collider2D in array)
            {
                if (collider2D.GetComponent<Enemy>() != null)
                {
                    collider2D.GetComponent<Enemy>().cooldown = 600;
                }
            }
        }
        if (gun.bulletCasingPrefab != null)
        {
            GameObject gameObject3 = Instantiate(gun.bulletCasingPrefab, GameManager.control.environmentLoader.transform, true);
            gameObject3.transform.position = items[1].position;
            gameObject3.transform.rotation = arms.transform.rotation;
            gameObject3.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(UnityEngine.Random.Range(-75, -125), (float)UnityEngine.Random.Range(50, 250) * arms.transform.localScale.y));
        }
        shotOffset += UnityEngine.Random.Range(gun.spreadPerShot / 2f, gun.spreadPerShot);
    }

    private IEnumerator Reload()
    {
        Debug.Log("Reloading");
        if (gun.reloadPerBullet)
        {
            int num = (GameManager.control.playerData.ammo[GameManager.control.playerData.gun] < gun.ammoPerClip) ? Mathf.Min(GameManager.control.playerData.ammo[GameManager.control.playerData.gun], gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]) : (gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]);
            if (gun.clipPrefab != null)
            {
                for (int i = 0; i < num; i++)
                {
                    GameObject gameObject = Instantiate(gun.clipPrefab, GameManager.control.environmentLoader.transform, true);
                    gameObject.transform.position = items[1].position + new Vector3(-0.3f * transform.localScale.x, 0f);
                    gameObject.transform.rotation = arms.transform.rotation * Quaternion.Euler(0f, 0f, 90f);
                    gameObject.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(UnityEngine.Random.Range(75, 125), UnityEngine.Random.Range(25, 75)));
                }
            }
            PlaySound(gun.startReloadSound);
            for (int j = 0; j < num; j++)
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
            GameObject gameObject2 = Instantiate(gun.clipPrefab, GameManager.control.environmentLoader.transform, true);
            gameObject2.transform.position = items[1].position + new Vector3(-0.3f * transform.localScale.x, 0f);
            gameObject2.transform.rotation = arms.transform.rotation * Quaternion.Euler(0f, 0f, 90f);
            gameObject2.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(UnityEngine.Random.Range(75, 125), UnityEngine.Random.Range(25, 75)));
        }
        PlaySound(gun.reloadSound);
        int amount = GameManager.control.difficulty.discardBullets ? ((GameManager.control.playerData.ammo[GameManager.control.playerData.gun] < gun.ammoPerClip) ? GameManager.control.playerData.ammo[GameManager.control.playerData.gun] : gun.ammoPerClip) : ((GameManager.control.playerData.ammo[GameManager.control.playerData.gun] < gun.ammoPerClip) ? Mathf.Min(GameManager.control.playerData.ammo[GameManager.control.playerData.gun], gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]) : (gun.ammoPerClip - GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun]));
        yield return new WaitForSeconds(gun.reloadTime);
        GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] = ((!GameManager.control.difficulty.discardBullets) ? (GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun] + amount) : amount);
        GameManager.control.playerData.ammo[GameManager.control.playerData.gun] -= amount;
    }

    private void Equip(int id)
    {
        if ((id == 0 && GameManager.control.playerData.hasCandle) || (id == 1 && GameManager.control.playerData.gun > -1) || (id == 2 && GameManager.control.playerData.hasMedkit))
        {
            anim.SetInteger("Equipped", id);
            anim.SetInteger("Gun", GameManager.control.playerData.gun);
            if (GameManager.control.playerData.gun >= 0) gun = GameManager.control.guns[GameManager.control.playerData.gun];
            equipped = id;
            Transform[] array = items;
            foreach (Transform transform in array)
            {
                transform.gameObject.SetActive(false);
            }
            GameManager.gui.UpdateItem(id);
            items[id].gameObject.SetActive(true);
        }
    }

    private void Hit()
    {
        anim.SetTrigger("Hit");
        Quaternion quaternion = Quaternion.Euler(0f, 0f, 90f);
        for (float num = 0f; num > -135f; num -= 5f)
        {
            RaycastHit2D raycastHit2D = Physics2D.Raycast(transform.position + new Vector3(0f, 1f), quaternion * Vector2.right, 2f, layerMask);
            if (raycastHit2D.collider != null)
            {
                PlaySound(hitSound);
                if (raycastHit2D.collider.GetComponent<Rigidbody2D>() != null)
                {
                    raycastHit2D.collider.GetComponent<Rigidbody2D>().AddForceAtPosition(quaternion * Vector2.right * 100f, raycastHit2D.point);
                }
                Debug.DrawLine(transform.position + new Vector3(0f, 1f), raycastHit2D.point, Color.green, 1f);
                if (raycastHit2D.collider.GetComponent<Enemy>() != null)
                {
                    raycastHit2D.collider.GetComponent<Enemy>().Damage(1);
                }
                else if (raycastHit2D.collider.GetComponent<Boss>() != null)
                {
                    raycastHit2D.collider.GetComponent<Boss>().Damage(2);
                }
                else if (raycastHit2D.collider.GetComponent<DeadBoss>() != null)
                {
                    StartCoroutine(raycastHit2D.collider.GetComponent<DeadBoss>().Die(true));
                }
                else if (raycastHit2D.collider.GetComponent<EnemyBullet>() != null)
                {
                    raycastHit2D.collider.GetComponent<EnemyBullet>().rb.velocity = (base.transform.rotation * Vector2.up * raycastHit2D.collider.GetComponent<EnemyBullet>().speed);
                    raycastHit2D.collider.GetComponent<EnemyBullet>().Die();
                }
                else if (raycastHit2D.collider.GetComponent<Destroyable>() != null)
                {
                    raycastHit2D.collider.GetComponent<Destroyable>().Damage(10);
                }
                else if (raycastHit2D.collider.tag == "Head")
                {
                    raycastHit2D.collider.transform.parent.GetComponent<Enemy>().Damage(3);
                }
            }
            else
            {
                Debug.DrawRay(transform.position + new Vector3(0f, 1f), quaternion * Vector2.right * 2f, Color.red, 1f);
            }
            quaternion = Quaternion.Euler(0f, 0f, 90f + num * (int)transform.localScale.x);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if ((bool)collision.GetComponent<Item>() && !collision.GetComponent<Item>().disabled)
        {
            Item component = collision.GetComponent<Item>();
            pickups.Add(component);
            component.GetComponent<SpriteRenderer>().sprite = component.sprites[1];
        }
        else if ((bool)collision.GetComponent<SoundArea>())
        {
            SoundArea component2 = collision.GetComponent<SoundArea>();
            StartCoroutine(SoundManager.sound.UpdateSound(component2.clipIndex));
            component2.snapshot.TransitionTo(0.1f);
        }
        else if ((bool)collision.GetComponent<Door>())
        {
            Door component3 = collision.GetComponent<Door>();
            component3.GetComponent<SpriteRenderer>().sprite = component3.sprites[1];
            openableDoor = component3;
        }
        else if ((bool)collision.GetComponent<Interactable>())
        {
            Interactable component4 = collision.GetComponent<Interactable>();
            if (component4.enabled)
            {
                interactions.Add(component4);
                component4.GetComponent<SpriteRenderer>().sprite = component4.sprites[1];
            }
        }
        else if ((bool)collision.GetComponent<Throwable>())
        {
            throwable = collision.GetComponent<Throwable>();
            throwable.GetComponent<SpriteRenderer>().sprite = throwable.sprites[1];
        }
        else if ((bool)collision.GetComponent<Note>())
        {
            Note component5 = collision.GetComponent<Note>();
            notes.Add(component5);
            component5.GetComponent<SpriteRenderer>().sprite = component5.sprites[1];
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if ((bool)collision.GetComponent<Item>() && !collision.GetComponent<Item>().disabled)
        {
            Item component = collision.GetComponent<Item>();
            pickups.Remove(component);
            component.GetComponent<SpriteRenderer>().sprite = component.sprites[0];
        }
        else if ((bool)collision.GetComponent<Door>())
        {
            Door component2 = collision.GetComponent<Door>();
            component2.GetComponent<SpriteRenderer>().sprite = component2.sprites[0];
            openableDoor = null;
        }
        else if ((bool)collision.GetComponent<Interactable>())
        {
            Interactable component3 = collision.GetComponent<Interactable>();
            interactions.Remove(component3);
            component3.GetComponent<SpriteRenderer>().sprite = component3.sprites[0];
            if ((bool)component3.GetComponent<DialogGenerator>())
            {
                component3.GetComponent<DialogGenerator>().StopDialog();
                GameManager.gui.CloseDialogAnswers();
                GameManager.control.talkingToNpc = false;
            }
        }
        else if ((bool)collision.GetComponent<Throwable>())
        {
            throwable = collision.GetComponent<Throwable>();
            throwable.GetComponent<SpriteRenderer>().sprite = throwable.sprites[0];
            throwable = null;
        }
        else if ((bool)collision.GetComponent<Note>())
        {
            Note component4 = collision.GetComponent<Note>();
            notes.Remove(component4);
            component4.GetComponent<SpriteRenderer>().sprite = component4.sprites[0];
            GameManager.gui.CloseNote();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.GetComponent<Door>() != null && (double)collision.relativeVelocity.magnitude > 0.5)
        {
            Door component = collision.collider.GetComponent<Door>();
            if (component.locked && GameManager.control.playerData.keys < 1 && !component.special || component.locked && GameManager.control.playerData.specialKeys < 1 && component.special)
            {
                GameObject gameObject = Instantiate(textPrefab, component.transform.position + new Vector3(0f, 3f), component.transform.rotation);
                gameObject.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's locked.";
                gameObject.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(gameObject, 6f);
            }
            else if (component.disabled)
            {
                GameObject gameObject2 = Instantiate(textPrefab, component.transform.position + new Vector3(0f, 3f), component.transform.rotation);
                gameObject2.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "It's blocked from the other side.";
                gameObject2.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(gameObject2, 6f);
            }
            else if (component.requireDeadBoss && GameManager.control.bosses.Count > 0)
            {
                GameObject gameObject3 = Instantiate(textPrefab, component.transform.position + new Vector3(0f, 3f), component.transform.rotation);
                gameObject3.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Kill the boss first.";
                gameObject3.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(gameObject3, 6f);
            }
            component.Open(false);
        }
        if (collision.relativeVelocity.y > 20f)
        {
            Damage((int)collision.relativeVelocity.y);
        }
    }
}
