/*
 * Puts out fires hit by this object's particle system: the collider of each collision is checked
 * for an ExtinguishableFire, and any fire found is told to extinguish.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleCollision : MonoBehaviour
{
    ParticleSystem m_ParticleSystem;
    List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
    // Start is called before the first frame update
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }

    void OnParticleCollision(GameObject other)
    {
        // Fills the reused list with the collisions against other and returns how many entries are
        // valid.
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);
        for (int i = 0; i < numCollisionEvents; i++){
            Component component = m_CollisionEvents[i].colliderComponent;
            ExtinguishableFire fire = component.GetComponent<ExtinguishableFire>();
            if(fire != null)
            fire.Extinguish();
        }
    }
}
