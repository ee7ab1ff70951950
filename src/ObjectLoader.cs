/*
 * On Start, registers with GameManager and, if a save is being loaded outside endless mode,
 * restores this object's children from saveData. Each saved record holds a child index into this
 * transform, so the child order must match the one recorded at save time. Doors are restored
 * first, then objects that were placed in the scene, then blast doors. The environment loader runs
 * last.
 */
using UnityEngine;

public class ObjectLoader : MonoBehaviour
{
    void Start()
    {
        GameManager.control.objectLoader = this;
        Debug.Log(GameManager.control.loading + " on " + gameObject.name);
        if (GameManager.control.loading && !GameManager.control.endlessMode)
        {
            LoadScene();
        }
    }

    public void LoadScene()
    {
        for (int i = 0; i < GameManager.control.saveData.doors.Count; i++)
        {
            DoorData door = GameManager.control.saveData.doors[i];
            // door.index is a sibling index; GetChild throws if there are fewer children now than
            // when the game was saved.
            GameObject doorObject = transform.GetChild(door.index).gameObject;
            doorObject.GetComponent<Door>().open = door.open;
            // An open door is put into its opened look: the dark overlay is hidden, every 2D
            // collider is disabled so the door stops blocking, and the sprite moves to the
            // Background layer and uses the third sprite.
            if (doorObject.GetComponent<Door>().open)
            {
                doorObject.GetComponent<Door>().dark.SetActive(false);
                foreach (Collider2D collider in doorObject.GetComponents<Collider2D>())
                {
                    collider.enabled = false;
                }
                doorObject.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                doorObject.GetComponent<SpriteRenderer>().sprite = doorObject.GetComponent<Door>().sprites[2];
            }
            doorObject.GetComponent<Door>().locked = door.locked;
            doorObject.GetComponent<Door>().disabled = door.disabled;
            doorObject.GetComponent<Door>().special = door.special;
            doorObject.GetComponent<Door>().requireDeadBoss = door.requireDeadBoss;
        }
        Debug.Log("Loaded Doors");
        for (int i = 0; i < GameManager.control.saveData.objects.Count; i++)
        {
            ObjectData objectData = GameManager.control.saveData.objects[i];
            // Spawned objects are not children at a fixed index, so they are skipped here;
            // ObjectPos.Save writes them to a separate list.
            if (objectData.instantiated)
            {
                continue;
            }
            GameObject obj = transform.GetChild(objectData.index).gameObject;
            obj.transform.position = new Vector3 ( objectData.posX, objectData.posY, objectData.posZ);
            // The four quaternion components are rebuilt exactly as ObjectPos.Save stored them.
            obj.transform.rotation = new Quaternion ( objectData.rotX, objectData.rotY, objectData.rotZ, objectData.rotW );
        }
        Debug.Log("Loaded Other Objects");
        for (int i = 0; i < GameManager.control.saveData.blastDoors.Count; i++)
        {
            BlastDoorData bdd = GameManager.control.saveData.blastDoors[i];
            GameObject door = transform.GetChild(bdd.index).gameObject;
            door.GetComponent<BlastDoor>().open = bdd.open;
            if (door.GetComponent<BlastDoor>().open)
            {
                // Only open blast doors are resized; for them the condition picks extendedLength,
                // which becomes the sprite's height.
                Vector2 size = door.GetComponent<SpriteRenderer>().size;
                size.y = !door.GetComponent<BlastDoor>().open ? door.GetComponent<BlastDoor>().retractedLength : door.GetComponent <BlastDoor>().extendedLength;
                door.GetComponent<SpriteRenderer>().size = size;
            }
        }
        Debug.Log("Loaded Blast Doors");
        GameManager.control.environmentLoader.LoadScene();
    }
}
