/*
 * When a particle hits something, the particle system's collision module is switched off and
 * Invoke turns it back on 0.5s later, so the same burst cannot trigger further collisions in
 * between.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParTest : MonoBehaviour {
    public ParticleSystem part;
    public List<ParticleCollisionEvent> collisionEvents;
    // Use this for initialization
    void Start () {
        part = GetComponent<ParticleSystem>();
        collisionEvents = new List<ParticleCollisionEvent>();
    }
    void OnParticleCollision(GameObject other)
    {
        part.GetCollisionEvents(other, collisionEvents);
        ParticleSystem.CollisionModule c = part.collision;
        c.enabled = false;
        Invoke("OnParticleCollisionExit", 0.5f);
    }

    void OnParticleCollisionExit()
    {
        ParticleSystem.CollisionModule c = part.collision;
        c.enabled = true;

    }
}
