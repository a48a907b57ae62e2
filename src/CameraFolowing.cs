/*
 * Follows a target at the offset recorded in Start, adding a small sine bob and an optional random
 * shake, and yaws toward the target's x. XRotMax caps that yaw and is 0 until SetNewXRotMax is
 * called.
 */
using UnityEngine;

public class CameraFolowing : MonoBehaviour
{
    [SerializeField] Transform Target;
    [SerializeField] float Smoothness;
    private Vector3 shake, offset;
    float floating, XRotMax;

    public bool isShaking;

    void Start()
    {
        offset = transform.position - Target.position;
    }


    void Update()
    {
        if (isShaking)
        {
            Shaking();
        }
        else
        {
            shake = Vector3.zero;
        }

        floating += Time.deltaTime;

        // The bob has an amplitude of 1/15 ≈ 0.067 units and a period of π seconds.
        Vector3 targetPosition = Target.position + offset + Vector3.up * Mathf.Sin(floating * 2) / 15f;

        // Position follows only while the target point's z is above -52. x is pinned to the
        // camera's own x, and a second lerp at rate 5 adds the shake.
        if (targetPosition.z > -52f)
        {
            targetPosition.x = transform.position.x;
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * Smoothness);
            transform.position = Vector3.Lerp(transform.position, targetPosition + shake, Time.deltaTime * 5);


        }

        // Example: an x gap of 2 gives 12. With XRotMax 15 that becomes 48° of yaw; with XRotMax 0
        // it is clamped to 0. Negative gaps are doubled instead, and pitch stays at 30°.
        float LookAATarget = (Target.position.x - transform.position.x) * 6;
        LookAATarget = Mathf.Clamp(LookAATarget, -25, XRotMax);

        Vector3 newRot;
        if (LookAATarget > 0)
        {
            newRot = Vector3.up * LookAATarget * 4f + Vector3.right * 30;
        }
        else
        {
            newRot = Vector3.up * LookAATarget * 2f + Vector3.right * 30;
        }
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(newRot), Time.deltaTime * Smoothness);
    }

    /// <summary>
    /// A new random offset is taken each frame until StopShake runs after timetoshake seconds.
    /// </summary>
    public void StartShake(float timetoshake = 0.5f)
    {
        isShaking = true;
        Invoke("StopShake", timetoshake);
    }

    public void SetNewXRotMax(float newX = 15f)
    {
        XRotMax = newX;
    }

    void StopShake()
    {
        isShaking = false;
        shake = Vector3.zero;
    }

    void Shaking()
    {
        float x = Random.Range(-0.5f, 0.5f);
        float y = Random.Range(-1.5f, 1.5f);

        shake = new Vector3(x, y, 0);
    }
}
