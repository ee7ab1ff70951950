/*
 * Rebuilds saved objects after a load. Start registers this loader on GameManager. LoadScene walks
 * each save list in turn, instantiating the prefab at each saved id, restoring position, rotation
 * and type-specific state, setting loaded, and parenting the object here. The loaded flag is what
 * keeps rebuilt enemies alive through Enemy.Start's loading check.
 */
using UnityEngine;

public class EnvironmentLoader : MonoBehaviour
{
    private void Start()
    {
        GameManager.control.environmentLoader = this;
        Debug.Log(GameManager.control.loading + " on " + gameObject.name);
    }

    public void LoadScene()
    {
        // Each saved id indexes its own prefab array, so these arrays must keep the order they had
        // when the save was written.
        foreach (ItemData data in GameManager.control.saveData.items)
        {
            Item item = Instantiate(GameManager.control.itemPrefabs[data.id]).GetComponent<Item>();
            item.transform.position = new Vector3(data.posX, data.posY, data.posZ);
            // Rotations come from the raw quaternion components Save wrote.
            item.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            item.disabled = data.disabled;
            item.destroyOnPickup = data.destroyOnPickup;
            item.GetComponent<Item>().itemName = data.itemName;
            item.GetComponent<Item>().loaded = true;
            item.transform.SetParent(transform);
        }

        Debug.Log("Loaded Items");

        foreach (EnemyData data in GameManager.control.saveData.enemies)
        {
            Enemy enemy = Instantiate(GameManager.control.enemyPrefabs[data.id]).GetComponent<Enemy>();
            // Health and loaded are set right after Instantiate, before the enemy's Start runs.
            enemy.health = data.health;
            enemy.loaded = true;
            // The saved dirX restores facing through scale; Enemy.Start then derives its direction
            // from this sign.
            enemy.transform.localScale = new Vector3(data.dirX, 1, 1);
            enemy.transform.position = new Vector3(data.posX, data.posY, data.posZ);
            enemy.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);

            enemy.transform.SetParent(transform);
        }

        Debug.Log("Loaded Enemies");

        foreach (BossData data in GameManager.control.saveData.bosses)
        {
            Boss boss = Instantiate(GameManager.control.bossPrefabs[data.id]).GetComponent<Boss>();
            boss.health = data.health;
            boss.GetComponent<Boss>().loaded = true;
            boss.transform.position = new Vector3(data.posX, data.posY, data.posZ);
            boss.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            boss.transform.SetParent(transform);
        }

        Debug.Log("Loaded Bosses");

        foreach (ThrowableData data in GameManager.control.saveData.throwables)
        {
            Throwable throwable = Instantiate(GameManager.control.throwablePrefabs[data.id]).GetComponent<Throwable>();
            throwable.loaded = true;
            throwable.transform.position = new Vector3(data.posX, data.posY, data.posZ);
            throwable.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            throwable.transform.SetParent(transform);
        }

        Debug.Log("Loaded Throwables");
        
        foreach (DestroyableData data in GameManager.control.saveData.destroyables)
        {
            Destroyable destroyable = Instantiate(GameManager.control.destroyablePrefabs[data.id]).GetComponent<Destroyable>();
            destroyable.health = data.health;
            destroyable.loaded = true;
            destroyable.transform.position = new Vector3(data.posX, data.posY, data.posZ);
            destroyable.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            destroyable.transform.SetParent(transform);
        }

        Debug.Log("Loaded Destroyables");

        foreach (ObjectData data in GameManager.control.saveData.instantiatedObjects)
        {
            ObjectPos currentObject = Instantiate(GameManager.control.objectPrefabs[data.id]).GetComponent<ObjectPos>();
            currentObject.loaded = true;
            currentObject.transform.position = new Vector3(data.posX, data.posY, data.posZ);
            currentObject.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            currentObject.transform.SetParent(transform);
        }

        Debug.Log("Loaded Instantiated Objects");

        // Cleared only after every list is rebuilt; objects whose Start runs later see loading as
        // false.
        GameManager.control.loading = false;
    }
}
