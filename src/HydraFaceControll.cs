/*
 * Blinks the hydra face by shifting the material's _Offset left from 2.8 s to 2.95 s of each
 * cycle, until SatisfiedFace sets a downward offset and stops the blink timer for good.
 */
using UnityEngine;

public class HydraFaceControll : MonoBehaviour
{
    [SerializeField]
    private Material FaceMaterial;
    private float XOffsetStep = 0.378f;
    private float YOffsetStep = 0.34f;
    private float BlinkTime = 0f;
    private bool satisfied;
    // Start is called before the first frame update
    void Start()
    {
        FaceMaterial.SetVector("_Offset", Vector2.zero);
    }

    // Update is called once per frame
    void Update()
    {
        if (!satisfied)
        {
            BlinkTime += Time.deltaTime;
            if (BlinkTime > 2.8f)
            {
                FaceMaterial.SetVector("_Offset", Vector2.left * XOffsetStep);
            }
            if (BlinkTime > 2.95f)
            {
                FaceMaterial.SetVector("_Offset", Vector2.zero);
                BlinkTime = 0f;
            }
        }
    }

    public void SatisfiedFace()
    {
        FaceMaterial.SetVector("_Offset", Vector2.down * YOffsetStep);
        satisfied = true;
    }

    public void MakeBlink()
    {
        // 2.81 is just past the 2.8 threshold, so a blink starts on the next frame and lasts about
        // 0.14 s.
        BlinkTime = 2.81f;
    }
}
