/*
 * Hides and disables the cupcake on its first collision or on ManualDestroy, plays its particles
 * and destroys it three seconds later.
 */
using UnityEngine;

public class CupcakeControll : MonoBehaviour
{
    [SerializeField]
    ParticleSystem particle;

    private void OnCollisionEnter(Collision collision)
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        particle.Play();
        Destroy(gameObject, 3f);
    }

    public void ManualDestroy()
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        particle.Play();
        Destroy(gameObject, 3f);
    }
}
