/*
 * Controls a door that registers with GameManager.control for saving. It opens or closes by
 * toggling its colliders, sprite, sorting layer and dark overlay, and plays sounds chosen by fixed
 * list index. Open checks the disabled flag and the dead-boss requirement, then either lets
 * enemies through unconditionally or spends a normal or special key on a locked door. Save records
 * the door's flags keyed by its sibling index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class Door : MonoBehaviour
{
    AudioSource audioSource;

    public GameObject dark;

    /// <summary>
    /// sprites[0] is the closed sprite and sprites[2] the open one; sounds[0] plays on opening or
    /// closing, sounds[1] for a missing key, and sounds[2] for a disabled or boss-blocked door.
    /// </summary>
    public List<Sprite> sprites;
    public bool disabled;
    public bool locked;
    public bool special;
    public bool open;

    public bool requireDeadBoss;

    public UnityEvent onOpen;

    public List<AudioClip> sounds;

    private DoorData data = new DoorData();

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        dark.SetActive(true);
    }

    private void Start()
    {
        GameManager.control.doors.Add(this);
    }

    public void Save()
    {
        // The sibling index under the parent is stored as the door's identifier.
        data.index = transform.GetSiblingIndex();
        data.disabled = disabled;
        data.locked = locked;
        data.special = special;
        data.open = open;
        data.requireDeadBoss = requireDeadBoss;
        GameManager.control.saveData.doors.Add(data);
    }

    public void Open(bool enemy = false)
    {
        // Passes when the door is not disabled and either no boss is required or the bosses list
        // is empty.
        if (!disabled && !requireDeadBoss || (!disabled && requireDeadBoss && GameManager.control.bosses.Count <= 0))
        {
            // Enemy openings skip the lock check and spend no key.
            if (enemy)
            {
                audioSource.clip = sounds[0];
                audioSource.pitch = Random.Range(0.8f, 1.2f);
                audioSource.Play();
                foreach (Collider2D col in GetComponents<Collider2D>())
                {
                    col.enabled = false;
                }
                dark.SetActive(false);
                GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                GetComponent<SpriteRenderer>().sprite = sprites[2];
                open = true;
                onOpen.Invoke();
            }
            else if (!locked || (GameManager.control.playerData.keys > 0 && !special) || (GameManager.control.playerData.specialKeys > 0 && special))
            {
                // Reached when the door is unlocked or the player holds the matching key: a normal
                // key for a non-special door, a special key for a special one. For example, a
                // locked normal door with keys at 1 opens and leaves 0.
                if (locked)
                {
                    if (special)
                    {
                        GameManager.control.playerData.specialKeys--;
                    }
                    else
                    {
                        GameManager.control.playerData.keys--;
                    }
                }
                audioSource.clip = sounds[0];
                audioSource.pitch = Random.Range(0.8f, 1.2f);
                audioSource.Play();
                foreach (Collider2D col in GetComponents<Collider2D>())
                {
                    col.enabled = false;
                }
                dark.SetActive(false);
                GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                GetComponent<SpriteRenderer>().sprite = sprites[2];
                open = true;
                // Spending a key triggers an immediate save; locked itself stays true.
                if (locked)
                    GameManager.control.Save(false);
                onOpen.Invoke();
            }
            else
            {
                audioSource.clip = sounds[1];
                audioSource.pitch = Random.Range(0.9f, 1.1f);
                audioSource.Play();
            }
        }
        else
        {
            audioSource.clip = sounds[2];
            audioSource.pitch = Random.Range(0.9f, 1.1f);
            audioSource.Play();
        }
    }

    public void Close()
    {
        audioSource.clip = sounds[0];
        audioSource.pitch = Random.Range(0.8f, 1.2f);
        audioSource.Play();
        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            col.enabled = true;
        }
        dark.SetActive(false);
        GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
        GetComponent<SpriteRenderer>().sprite = sprites[0];
        // Closing invokes onOpen too, so its listeners run on both transitions.
        open = false;
        onOpen.Invoke();
    }

    public void Enable()
    {
        disabled = false;
    }

    public void Disable()
    {
        disabled = true;
    }

}
