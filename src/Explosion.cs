/*
 * Applies a one-shot 2D blast to every collider within explosionRadius of this object. Each
 * collider with a Rigidbody2D is pushed, then its tag chooses how it is damaged or destroyed.
 * Explode runs once from Start when explodeOnStart is set, and can also be called by other
 * scripts.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	public AnimationCurve damageDissapation;
	public bool explodeOnStart = true;
	public int explosionForce = 25000;
	public int explosionRadius = 10;
	public int damage = 50;
 
    void Start() {
		if(explodeOnStart) {
			Explode();
		}
	}
 
    public void Explode() {
		Collider2D[] ObjCollider = Physics2D.OverlapCircleAll(transform.position,explosionRadius);
		foreach(Collider2D col in ObjCollider) {
			if(col.GetComponent<Rigidbody2D>()!=null) {
				col.attachedRigidbody.AddExplosionForce(explosionForce,transform.position,explosionRadius);
			}
			// Damage falls off with distance. Distance divided by explosionRadius runs from 0 at
			// the centre to near 1 at the edge, and the curve's value at that point is the
			// fraction of damage removed. Example: damage 50, distance 5 and radius 10 give 0.5. A
			// curve value of 0.4 there gives 50-20=30, and the cast truncates.
			int calculatedDamage = (int)(damage-damageDissapation.Evaluate((Vector2.Distance(transform.position,col.transform.position)/explosionRadius))*damage);
			if(col.tag=="Enemy") {
				col.GetComponent<Enemy>().Damage(calculatedDamage);
			}
			else if(col.tag=="Boss") {
				col.GetComponent<Boss>().Damage((int)(calculatedDamage*1.25f));
			}
			else if(col.tag=="DeadBoss") {
				StartCoroutine(col.GetComponent<DeadBoss>().Die(true));
			}
			else if(col.tag=="EnemyBullet") {
				col.GetComponent<EnemyBullet>().Die();
			}
			else if(col.tag=="Destroyable") {
				col.GetComponent<Destroyable>().Damage((int)(calculatedDamage*1.25f));
			}
			else if(col.tag=="Head") {
				if(col.transform.parent.GetComponent<Enemy>()!=null) {
					Debug.Log("Headshot Enemy");
					col.gameObject.transform.parent.GetComponent<Enemy>().Damage(calculatedDamage*col.gameObject.transform.parent.GetComponent<Enemy>().headshotMultiplier);
					col.gameObject.transform.parent.GetComponent<Enemy>().PlaySound(col.gameObject.transform.parent.GetComponent<Enemy>().headShotSound);
				}
				else {
					Debug.Log("Headshot Boss");
					col.gameObject.transform.parent.GetComponent<Boss>().Damage(calculatedDamage*col.gameObject.transform.parent.GetComponent<Boss>().headshotMultiplier);
					col.gameObject.transform.parent.GetComponent<Boss>().PlaySound(col.gameObject.transform.parent.GetComponent<Boss>().headShotSound);
				}
			}
			else if(col.tag=="Player") {
				col.GetComponent<Player2D>().Damage(calculatedDamage);
			}
		}
	}
}
