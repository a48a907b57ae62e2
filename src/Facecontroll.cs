/*
 * Picks a face by writing the material's _Offset vector every frame from a small state machine.
 * Update runs a blink timer that, after 2.8 s, stores the current state in lastState and shows
 * Blink, then restores it after 2.95 s; Active falls back to lastState after 0.3 s. SetFace is the
 * outside entry point and saves the prior state only when switching to Active.
 */
using UnityEngine;

public class FaceControll : MonoBehaviour
{
    [SerializeField]
    private Material FaceMaterial;
    private float XOffsetStep = 0.303f;
    private float YOffsetStep = 0.282f;
    private float BlinkTime = 0f;
    private float ActiveTime = 0f;

    public enum FaceState
    {
        Normal,
        Blink,
        Dizzy,
        UpEyes,
        Active
    }

    private FaceState state;
    private FaceState lastState;
    void Start()
    {
    }

    void Update()
    {
        BlinkTime += Time.deltaTime;
        if (state == FaceState.Active)
        {
            ActiveTime += Time.deltaTime;
            if (ActiveTime >= 0.3f)
            {
                state = lastState;
                ActiveTime = 0f;
            }
        }
        // The state check keeps lastState from being overwritten with Blink on later frames of the
        // same blink.
        if (BlinkTime > 2.8f && state != FaceState.Blink)
        {
            lastState = state;
            state = FaceState.Blink;
        }
        // With BlinkTime counting from 0, Blink shows from 2.8 s to about 2.95 s, so each blink
        // lasts roughly 0.15 s.
        if (BlinkTime > 2.95f)
        {
            state = lastState;
            BlinkTime = 0f;
        }
        switch (state)
        {
            case FaceState.Normal:
                FaceMaterial.SetVector("_Offset", Vector2.zero);
                break;
            case FaceState.Blink:
                FaceMaterial.SetVector("_Offset", Vector2.right * XOffsetStep);
                break;
            case FaceState.Dizzy:
                FaceMaterial.SetVector("_Offset", Vector2.right * XOffsetStep * 2);
                // Dizzy and Active zero BlinkTime every frame, so no blink can start while they
                // show.
                BlinkTime = 0f;
                break;
            case FaceState.UpEyes:
                FaceMaterial.SetVector("_Offset", Vector2.down * YOffsetStep);
                break;
            case FaceState.Active:
                FaceMaterial.SetVector("_Offset", Vector2.down * YOffsetStep + Vector2.right * XOffsetStep);
                BlinkTime = 0f;
                break;
        }
    }

    public void SetFace(FaceState newState)
    {
        if (newState == FaceState.Active)
            lastState = state;
        state = newState;
    }



}
