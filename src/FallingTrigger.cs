/*
 * Moves every collider that stays in this trigger to the position of the trigger's first child.
 */
using UnityEngine;

public class FallingTrigger : MonoBehaviour
{
    private void OnTriggerStay(Collider other)
    {
        other.transform.position = transform.GetChild(0).position;
    }
}
