/*
 * Takes away its particle object once its particles have gone; the particles are not drawn, so at
 * the next frame.
 */
using UnityEngine;

public class ParticleDestroyer : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject);
    }
}
