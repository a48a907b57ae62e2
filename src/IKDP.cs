using UnityEngine;

public class IKDP : MonoBehaviour
{
    [SerializeField]
    private Transform Target;
    [SerializeField]
    private Transform[] Joint;
    [SerializeField]
    private float Smooth = 1f;
    [SerializeField]
    private float Speed = 1f;
    /// <summary>
    /// Each token is a joint index followed by an axis letter, for example 0x1z locks the x axis of
    /// joint 0 and the z axis of joint 1.
    /// </summary>
    [SerializeField]
    private string LockAxis;
    /// <summary>
    /// Number of RotateJoints passes per frame.
    /// </summary>
    [SerializeField]
    private int I = 20;
    [SerializeField]
    private float Tolerance = 0.01f;

    /// <summary>
    /// Distance in world units between each joint and its reference points.
    /// </summary>
    private static float H = 2f;
    private Vector3[] AltitudeX;
    private Vector3[] AltitudeY;
    private Vector3[] AltitudeZ;
    private float SystemLenght;

    private void Awake()
    {
        // Straight-line distance from first to last joint in the starting pose, measured once; it
        // is not the sum of segment lengths, so a bent chain reports less than its full reach.
        SystemLenght = VectorsOffset(Joint[0].position, Joint[Joint.Length - 1].position);
    }
    void Start()
    {
        int JointCount = Joint.Length;
        // One reference point per segment, so the chain needs at least two joints.
        AltitudeX = new Vector3[JointCount - 1];
        AltitudeY = new Vector3[JointCount - 1];
        AltitudeZ = new Vector3[JointCount - 1];
        SetAltitudeValue();
    }

    void Update()
    {
        int JointCount = Joint.Length;
        for (int i = 0; i < JointCount - 1; i++)
        {
            HEndCoordinate(i);
        }
        for (int i = I; i > 0; i--)
        {
            RotateJoints();
        }
    }

    public Vector3 GetTargetPosition()
    {
        return Target.position;
    }

    public float GetSystemLenght()
    {
        return SystemLenght;
    }
    public void SetTargetPosition(Vector3 pos)
    {
        Target.position = pos;
    }

    /// <summary>
    /// Example: (30, 200, 190) becomes (150, 20, 10): y and z lose 180 and x is mirrored about 90
    /// (about 270 for x over 180); y or z at 359 or more first snap to 0.
    /// </summary>
    private Vector3 EulerVec(Vector3 eVec)
    {
        if (eVec.y >= 359f)
        {
            eVec.y = 0f;
        }
        if (eVec.z >= 359f)
        {
            eVec.z = 0f;
        }
        if ((eVec.y >= 179f) && (eVec.z >= 179f))
        {
            eVec.y -= 180f;
            eVec.z -= 180f;
            if (eVec.x <= 180f)
            {
                eVec.x += (90 - eVec.x) * 2;
            }
            else
            {
                eVec.x += (270 - eVec.x) * 2;
            }
        }
        return eVec;
    }

    private void RotateJoints()
    {
        int JointCount = Joint.Length;
        float currentDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
        float allDistance = VectorsOffset(Joint[0].position, Target.position);
        var EndJoint = AltitudeX[JointCount - 2] - Joint[JointCount - 1].position;
        var jointsToTarget = Target.position - Joint[JointCount - 1].position;
        // A target within SystemLenght of the root counts as reachable and the pass ends when the
        // last joint is within Tolerance; otherwise it ends when the vector from the last joint to
        // the previous joint's X reference point is almost perpendicular to the gap.
        if (SystemLenght >= allDistance)
        {
            if (currentDistance <= Tolerance)
            {
                return;
            }
        }
        else if (Mathf.Abs(DotProduct(jointsToTarget, EndJoint)) <= Tolerance)
        {
            return;
        }
        float distanceToTarget = 0f;
        // Sums, over all segments, the absolute dot product of each joint's X reference vector
        // with the gap from the last joint to Target.
        for (int i = JointCount - 2; i >= 0; --i)
        {

            EndJoint = AltitudeX[i] - Joint[i].position;
            jointsToTarget = Target.position - Joint[JointCount - 1].position;
            distanceToTarget += Mathf.Abs(DotProduct(EndJoint, jointsToTarget));
        }
        // The average over the JointCount - 1 joints summed above.
        distanceToTarget /= JointCount - 1;
        if (distanceToTarget <= Tolerance / 10f)
        {
            return;
        }
        for (int i = JointCount - 2; i >= 0; --i)
        {
            if (LockAxis.IndexOf(i + "x") < 0)
            {
                currentDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
                EndJoint = AltitudeX[i] - Joint[i].position;
                jointsToTarget = Target.position - Joint[JointCount - 1].position;
                int s = (int)Mathf.Sign(DotProduct(EndJoint, jointsToTarget));
                // eulerAngles reads back in 0 to 360, so each step starts from Unity's normalised
                // angles, not from the last written ones.
                Vector3 JointRot = Joint[i].localRotation.eulerAngles;
                JointRot.x += s * Time.deltaTime * Smooth;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
                float futureDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
                JointRot.x -= s * Time.deltaTime * Smooth;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
                // Mathf.Sign(0) is 1, so if the distance did not change the joint still steps in
                // the trial direction.
                s *= (int)Mathf.Sign(currentDistance - futureDistance);
                JointRot.x += s * Time.deltaTime * Smooth * Speed;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
            }
            // The y and z passes repeat the x pass with AltitudeY and AltitudeZ, each starting
            // from the pose the previous axis left.
            if (LockAxis.IndexOf(i + "y") < 0)
            {
                currentDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
                EndJoint = AltitudeY[i] - Joint[i].position;
                jointsToTarget = Target.position - Joint[JointCount - 1].position;
                int s = (int)Mathf.Sign(DotProduct(EndJoint, jointsToTarget));
                Vector3 JointRot = Joint[i].localRotation.eulerAngles;
                JointRot.y += s * Time.deltaTime * Smooth;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
                float futureDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
                JointRot.y -= s * Time.deltaTime * Smooth;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
                s *= (int)Mathf.Sign(currentDistance - futureDistance);
                JointRot.y += s * Time.deltaTime * Smooth * Speed;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
            }
            if (LockAxis.IndexOf(i + "z") < 0)
            {
                currentDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
                EndJoint = AltitudeZ[i] - Joint[i].position;
                jointsToTarget = Target.position - Joint[JointCount - 1].position;
                int s = (int)Mathf.Sign(DotProduct(EndJoint, jointsToTarget));
                Vector3 JointRot = Joint[i].localRotation.eulerAngles;
                JointRot.z += s * Time.deltaTime * Smooth;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
                float futureDistance = VectorsOffset(Joint[JointCount - 1].position, Target.position);
                JointRot.z -= s * Time.deltaTime * Smooth;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
                s *= (int)Mathf.Sign(currentDistance - futureDistance);
                JointRot.z += s * Time.deltaTime * Smooth * Speed;
                Joint[i].localRotation = Quaternion.Euler(JointRot);
            }
        }
    }

    /// <summary>
    /// Returns the axis with the largest absolute offset of the next joint; ties fall to z or y, so
    /// (1, 0, 1) gives z and (0, 2, 2) gives y.
    /// </summary>
    private char ForwardAxis(int id)
    {
        float x = Mathf.Abs(Joint[id + 1].localPosition.x);
        float y = Mathf.Abs(Joint[id + 1].localPosition.y);
        float z = Mathf.Abs(Joint[id + 1].localPosition.z);
        if (x > y)
            if (x > z)
                return 'x';
            else
                return 'z';
        else
        {
            if (z > y)
                return 'z';
            else
                return 'y';
        }
    }

    /// <summary>
    /// Starts the reference points H above the joint for X, H toward negative z for Y and H toward
    /// negative x for Z, in world space.
    /// </summary>
    private void SetAltitudeValue()
    {
        int JointCount = Joint.Length;
        for (int i = 0; i < JointCount - 1; i++)
        {
            Vector3 pos = Joint[i].position;
            pos.y += H;
            AltitudeX[i] = pos;
            pos.y -= H;
            pos.z -= H;
            AltitudeY[i] = pos;
            pos.z += H;
            pos.x -= H;
            AltitudeZ[i] = pos;
        }
    }

    /// <summary>
    /// Each point is first pushed along the line from the next joint to distance c, the hypotenuse
    /// of legs b and H, then along the line from this joint to distance H, so it follows the
    /// segment's rotation while staying H from the joint. Example: b 3 and H 2 give c about 3.61.
    /// </summary>
    private void HEndCoordinate(int id)
    {
        float distanceA = VectorsOffset(AltitudeX[id], Joint[id + 1].position);
        float distanceB = VectorsOffset(Joint[id].position, Joint[id + 1].position);
        float c = Mathf.Sqrt(distanceB * distanceB + H * H);
        float delen = c / distanceA;
        AltitudeX[id] = (1 - delen) * Joint[id + 1].position + delen * AltitudeX[id];
        distanceA = VectorsOffset(AltitudeX[id], Joint[id].position);
        delen = H / distanceA;
        AltitudeX[id] = (1 - delen) * Joint[id].position + delen * AltitudeX[id];

        distanceA = VectorsOffset(AltitudeY[id], Joint[id + 1].position);
        delen = c / distanceA;
        AltitudeY[id] = (1 - delen) * Joint[id + 1].position + delen * AltitudeY[id];
        distanceA = VectorsOffset(AltitudeY[id], Joint[id].position);
        delen = H / distanceA;
        AltitudeY[id] = (1 - delen) * Joint[id].position + delen * AltitudeY[id];

        distanceA = VectorsOffset(AltitudeZ[id], Joint[id + 1].position);
        delen = c / distanceA;
        AltitudeZ[id] = (1 - delen) * Joint[id + 1].position + delen * AltitudeZ[id];
        distanceA = VectorsOffset(AltitudeZ[id], Joint[id].position);
        delen = H / distanceA;
        AltitudeZ[id] = (1 - delen) * Joint[id].position + delen * AltitudeZ[id];
    }

    private Vector3 VectorCoordinate(Vector3 dot1, Vector3 dot2)
    {
        return dot2 - dot1;
    }

    private float DotProduct(Vector3 vec1, Vector3 vec2)
    {
        return vec1.x * vec2.x + vec1.y * vec2.y + vec1.z * vec2.z;
    }
    /// <summary>
    /// Euclidean distance between the two points.
    /// </summary>
    private float VectorsOffset(Vector3 vec1, Vector3 vec2)
    {
        return Mathf.Abs(Mathf.Sqrt(Mathf.Pow((vec1.x - vec2.x), 2) + Mathf.Pow((vec1.y - vec2.y), 2) + Mathf.Pow((vec1.z - vec2.z), 2)));
    }
}
