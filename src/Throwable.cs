/*
 * Registers throwable objects with GameManager so they can be saved and restored. Save copies the
 * current transform into data and appends it to the save list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Throwable : MonoBehaviour
{
    public bool loaded;
    public List<Sprite> sprites;
    public int sound;
    public ThrowableData data;
    public int id;
    public bool heavy;

    private void Start()
    {
        // While a save is loading, objects not flagged as loaded are destroyed, so only restored
        // instances stay in the scene.
        if(!loaded && GameManager.control != null && GameManager.control.loading)
        {
            Destroy(this.gameObject);
        }
        else if (GameManager.control != null)
            GameManager.control.throwables.Add(this);
    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;

        // These are the raw quaternion components, not Euler angles, so restoring needs all four.
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.id = id;

        GameManager.control.saveData.throwables.Add(data);
    }
}
