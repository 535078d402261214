using UnityEngine;

// One bubble of a MyParticleSystem: it rises until its lifeTime runs out (a tap sets it to 0),
// then it pops.
public class Particle : MonoBehaviour
{
    public float lifeTime = 3f;

    private MyParticleSystem system;
    private Vector2 velocity;

    internal void Init(MyParticleSystem system, Vector2 velocity)
    {
        this.system = system;
        this.velocity = velocity;
    }

    void Update()
    {
        transform.position += (Vector3)(velocity * Time.deltaTime);
        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0f)
            system.Blow(this);
    }
}
