/*
 * Serializable data holder for one weapon's settings: sprites, sounds, prefabs, shot behaviour and
 * reload behaviour. It has no logic of its own. Being a plain class marked Serializable, it can be
 * edited in the Unity inspector as a field or list entry of another component.
 */
using UnityEngine;

[System.Serializable]
public class Gun
{
    [Header("Main")]
    public string gunName;
    public enum GunType { SemiAutomatic, Automatic};
    public GunType type;
    public Sprite itemSprite;
    public Sprite ammoSprite;
    public Sprite clipSprite;
    public AudioClip shotSound;
    public AudioClip noAmmoSound;
    public GameObject bulletPrefab;
    public GameObject muzzleFlashPrefab;

    [Header("Shot Settings")]
    public int bulletAmount = 1;
    public int damage = 15;
    public int bulletVelocity = 25000;
    public float spread = 0.01f;
    public float spreadPerShot = 1.25f;
    public float fireRate = 10f;
    public float continueChance = 0f;
    public float maxContinues = 0f;

    [Header("Reload Settings")]
    public bool reloadPerBullet;
    public int ammoPerClip = 16;
    public float reloadTime = 2f;
    public AudioClip reloadSound;
    public AudioClip startReloadSound;
    public AudioClip endReloadSound;
    public GameObject clipPrefab;
    public GameObject bulletCasingPrefab;
}
