/*
 * Sliding blast door whose sprite height eases toward a target length each frame; Interact toggles
 * it, and Save adds its state to GameManager's save data.
 */
using UnityEngine;

public class BlastDoor : MonoBehaviour
{
    SpriteRenderer spriteRenderer;
    public float retractedLength;
    public float extendedLength;
    public bool open;
    private BlastDoorData data = new BlastDoorData();
    private float target = 10f;

    public LayerMask mask;
    public MonoBehaviour disable;
    void Start()
    {
        target = open ? retractedLength : extendedLength;
        spriteRenderer = GetComponent<SpriteRenderer>();
        GameManager.control.blastDoors.Add(this);
    }

    public void Save(){
        data.index = transform.GetSiblingIndex();
        data.open = open;
        GameManager.control.saveData.blastDoors.Add(data);
    }

    void Update()
    {
        Vector2 t = spriteRenderer.size;
        t.y = Mathf.Lerp(t.y, target, 0.1f);
        spriteRenderer.size = t;
    }

    public void Interact()
    {
        if(disable != null){
            disable.enabled = !disable.enabled;
        }
        // The target comes from the state before the flip: an open door extends, and a closed one
        // retracts.
        target = open ? extendedLength : retractedLength;

        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, extendedLength, mask);

        // When the door extends, a hit on mask within extendedLength replaces the target with the
        // distance down to the hit point.
        if(open && hit.collider != null){
            target = transform.position.y - hit.point.y;
        }

        open = !open;
        Debug.Log("Blast Door Open: " + open);

        GetComponent<AudioSource>().Play();
    }
}
