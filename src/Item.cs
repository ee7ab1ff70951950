/*
 * Registers each kept item with GameManager in Start. Save copies the item's transform and flags
 * into one ItemData and appends it to the save.
 */
using System.Collections.Generic;
using UnityEngine;
public class Item : MonoBehaviour
{
    public bool loaded = false;
    public int id;
    public List<Sprite> sprites;
    [Multiline]
    public string itemName;
    public int sound;
    public bool disabled;
    public bool destroyOnPickup = true;
    ItemData data = new ItemData();
    void Start() {
        // While a load is under way, items not flagged loaded destroy themselves before
        // registering, so only loaded ones remain.
        if (!loaded && GameManager.control != null && GameManager.control.loading)
        {
            Debug.Log((loaded + " " + GameManager.control) != (" " + GameManager.control.loading));
            Destroy(gameObject);
            return;
        }
        if (GameManager.control != null) GameManager.control.items.Add(this);
        GetComponent<SpriteRenderer>().sprite = sprites[0];
    }
    /// <summary>
    /// The same ItemData object is reused and appended on every call; GameManager clears the list
    /// before each save.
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
        data.itemName = itemName;
        data.disabled = disabled;
        data.destroyOnPickup = destroyOnPickup;
        GameManager.control.saveData.items.Add(data);
    }
}
