/*
 * Spawns one health sprite at an offset above its object and parents it there. Each frame it sets
 * the sprite's width to healthDisplay times sizeMultiplier and keeps the height; for example, 0.5
 * and 2 give width 1.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public float healthDisplay;
    SpriteRenderer sprite;
    public GameObject healthPrefab;
    GameObject health;
    public Vector3 offset = new Vector3(0, 2, 0);
    public float sizeMultiplier = 1;
    void Awake()
    {
        
        health = Instantiate(healthPrefab, transform.position + offset, new Quaternion(0, 0, 0, 0));
        sprite = health.GetComponent<SpriteRenderer>();
        health.transform.SetParent(transform);
    }

    void Update()
    {

        sprite.size = new Vector2(healthDisplay * sizeMultiplier, sprite.size.y);
    }
}
