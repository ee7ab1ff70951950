/*
 * Inspector-editable settings for one enemy attack, read by Enemy when attacking.
 */
using UnityEngine;

[System.Serializable]
public class EnemyAttack
{
    public Enemy.AttackType type;
    public float delayAmount;
    public string name = "Attack";
    public int damage;
    public float spread;
    public float speed;
    public GameObject prefab;
}
