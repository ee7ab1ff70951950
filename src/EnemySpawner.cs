/*
 * Spawns an enemy prefab by id, optionally with an effect, then sets its cooldown and multiplies
 * its stats. This runs before the enemy's Start, so difficulty scaling applies on top; e.g. health
 * 50 × 2 = 100 before difficulty.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public int id;
    public int cooldown;
    public GameObject spawnPrefab;
    public int healthMultiplier = 1;
    public int damageMultiplier = 1;
    public int speedMultiplier = 1;

    public void Spawn(int _id = -1)
    {
        // -1 means use this spawner's own id.
        if (_id == -1) _id = id;
        Enemy enemy = Instantiate(GameManager.control.enemyPrefabs[_id], transform.position, Quaternion.identity).GetComponent<Enemy>();
        if (spawnPrefab)
            Instantiate(spawnPrefab, transform.position, Quaternion.identity);
        enemy.cooldown = cooldown;
        enemy.health *= healthMultiplier;
        enemy.damage *= damageMultiplier;
        enemy.speed *= speedMultiplier;
    }
}
