/*
 * Tracks a damageable object. It registers with GameManager.control so that Save can append its
 * position, rotation, health and id to the save data. Damage lowers health and scales the
 * HealthBar display. When health reaches zero it disables colliders, fires onDestroy, optionally
 * destroys itself and spawns instantiatePrefab. Explode pushes nearby bodies.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(HealthBar))]
public class Destroyable : MonoBehaviour
{
    public bool loaded;
    public int health;

    public LayerMask layerMask;

    public GameObject instantiatePrefab;

    public UnityEvent onDestroy;

    private DestroyableData data = new DestroyableData();

    public int id;

    public bool destroy = true;

    private void Start()
    {
        // While the GameManager is loading, only objects flagged as loaded survive and unflagged
        // scene copies are removed; otherwise the object registers itself for saving.
        if (!loaded && GameManager.control != null && GameManager.control.loading)
        {
            Destroy(gameObject);
        }
        else GameManager.control.destroyables.Add(this);

    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;

        // The four raw quaternion components are stored, not Euler angles.
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        data.health = health;
        data.id = id;

        GameManager.control.saveData.destroyables.Add(data);
    }

    public void Damage(int damage)
    {
        health -= damage;
        if (health <= 0)
        {
            GetComponent<HealthBar>().healthDisplay = 0;
            foreach (Collider2D col in GetComponents<Collider2D>())
            {
                col.enabled = false;
            }
            onDestroy.Invoke();
            if (destroy) Destroy(gameObject);
            if (instantiatePrefab != null) Instantiate(instantiatePrefab, transform.position, Quaternion.identity);
        }
        else
        {
            // The display is health scaled by 0.01, so 40 health shows 0.4 and values above 100
            // give more than 1.
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }

    public void Explode()
    {
        // Every collider within 20 units on layerMask that has a Rigidbody2D gets the force,
        // applied from a point 2 units left of this object.
        foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 20, layerMask))
        {
            if (col.GetComponent<Rigidbody2D>() != null)
            {
                col.GetComponent<Rigidbody2D>().AddExplosionForce(1000f, transform.position + new Vector3(-2f, 0, 0), 50);
                Debug.Log("Added explosion force to " + col.name);
            }
        }
    }
}
