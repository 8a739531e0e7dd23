/*
 * Destroys its GameObject once the attached ParticleSystem is no longer alive.
 */
using UnityEngine;

public class AutoDestroyParticle : MonoBehaviour
{

    void Update()
    {
        if (!GetComponent<ParticleSystem>().IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
