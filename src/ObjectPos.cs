/*
 * Marks an object whose transform is saved. On Start, a spawned copy that was not loaded is
 * destroyed while a save is loading; otherwise the object adds itself to GameManager's objects
 * list. Save copies the id, sibling index, position and rotation into an ObjectData and files it
 * as spawned or placed.
 */
using UnityEngine;

public class ObjectPos : MonoBehaviour
{
    public bool loaded;
    public bool instantiated;
    public int id;

    ObjectData data = new ObjectData();

    void Start()
    {
        if ( !loaded && GameManager.control != null && GameManager.control.loading && instantiated)
        {
            Destroy(gameObject);
        }
        else if (GameManager.control != null)
            GameManager.control.objects.Add(this);
    }

    public void Save()
    {
        data.id = id;
        // ObjectLoader passes this sibling index to GetChild to find the object again.
        data.index = transform.GetSiblingIndex();
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.instantiated = instantiated;
        if (instantiated)
        {
            GameManager.control.saveData.instantiatedObjects.Add(data);
        }
        else
        {
            GameManager.control.saveData.objects.Add(data);
        }
    }
}
