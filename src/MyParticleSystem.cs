using System.Collections.Generic;
using UnityEngine;

// Bubbles: SpawnParticle makes one from the prefab, a child of this system, rising with the given
// velocity (world units per second). When a bubble pops, blowParticle plays where it was.
public class MyParticleSystem : MonoBehaviour
{
    public float spawnPeriod = 0.5f;

    public ParticleSystem blowParticle;

    public List<Particle> particles = new List<Particle>();

    [SerializeField]
    private Particle particlePrefab;

    public void SpawnParticle(Vector3 pos, Vector2 velocity)
    {
        Particle particle = Instantiate(particlePrefab, transform);
        particle.transform.position = pos;
        particle.Init(this, velocity);
        particles.Add(particle);
    }

    internal void Blow(Particle particle)
    {
        blowParticle.transform.position = particle.transform.position;
        blowParticle.Play();
        particles.Remove(particle);
        Destroy(particle.gameObject);
    }
}
