/*
 * Plays the attached AudioSource once each time the object comes back within height units of
 * ground below it, with a pitch drawn from 1 to 1.2.
 */
using UnityEngine;

public class HoofClop : MonoBehaviour
{
    private AudioSource sound;
    [SerializeField,Range(0.0f,1f)]
    private float height;
    private bool step = false;
    void Start()
    {
        sound = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (AirboirnCheck())
        {
            step = false;
            return;
        }
        // step latches after one play and is cleared only while airborne, so each landing sounds
        // once.
        if (!step)
        {
            if (!sound.isPlaying)
            {
                sound.pitch = Random.Range(1, 1.2f);
                sound.Play();
            }
            step = true;
        }
    }

    /// <summary>
    /// True when the downward ray of length height hits nothing.
    /// </summary>
    private bool AirboirnCheck()
    {
        RaycastHit hit;
        var pos = transform.position;
        if (Physics.Raycast(pos, Vector3.down, out hit, height))
        {
            Debug.DrawLine(pos, hit.point, Color.red);
            return false;
        }
        else
        {
            Debug.DrawRay(pos, Vector3.down * height, Color.green);
        }
        return true;
    }
}
