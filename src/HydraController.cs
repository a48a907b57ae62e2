/*
 * Controls one hydra head: it slides Origin along its up axis to keep its target at neck length,
 * feeds target positions to the IKDP chain, grabs matching objects and eats cupcakes met in its
 * trigger. HydraManager sets the index with SetID, hands out targets, and is called back through
 * NewTarget after a grab and SatisfiedHydra once hunger reaches zero. While a target is set Update
 * only chases it; otherwise the head rests at its start IK target, offset by PositionToEat while
 * the mouth is open, and after GoBack it sinks and is destroyed.
 */
using UnityEngine;

public class HydraController : MonoBehaviour
{
    [SerializeField] 
    private IKDP ikdp;
    [SerializeField]
    private Transform Origin;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Vector3 PositionToEat;
    [SerializeField]
    private AudioClip EatSound, OffenseSound, CatchSound;

    /// <summary>
    /// Counts cupcakes still to eat with the mouth open; at zero the head reports itself satisfied.
    /// </summary>
    private int hunger = 4;
    private int ID;
    private HydraManager Manager;
    private ABController AB;
    private Transform Target;
    private GameObject GrabedItem;
    private string ObjectToGrab = "";
    
    private Vector3 StartOrigin;
    private float NeckLenght;
    /// <summary>
    /// Shared timer: while chasing, the head gives up at 20 s, and after GoBack it counts to the 5
    /// s destroy; writing 20 forces a give-up on the next frame.
    /// </summary>
    private float BorringTimer;
    private bool isOpen, doGoBack;
    private Vector3 StartEndPoint;
    void Start()
    {
        // IKDP measures its length in Awake, which runs before this Start, so NeckLenght is ready
        // here.
        StartEndPoint = ikdp.GetTargetPosition();
        NeckLenght = ikdp.GetSystemLenght();
        Manager = FindObjectOfType<HydraManager>();
        AB = FindObjectOfType<ABController>();
    }

    void Update()
    {
        if (Target != null)
        {
            if (transform.childCount == 1 && GrabedItem != null)
            {
                GrabedItem.transform.localPosition = Vector3.zero;
            }
            // Origin rises while the target is out of neck reach and Origin has moved less than
            // NeckLenght from StartOrigin, and sinks once the target is within reach, so it hovers
            // near distance NeckLenght at 2 units per second.
            if ((Vector3.Distance(Origin.position, Target.position) > NeckLenght) && (NeckLenght > Vector3.Distance(StartOrigin, Origin.position)))
            {
                Origin.position += Origin.up * Time.deltaTime * 2f;
            }
            if(Vector3.Distance(Origin.position, Target.position) < NeckLenght)
            {
                Origin.position -= Origin.up * Time.deltaTime * 2f;
            }
            ikdp.SetTargetPosition(Target.position);
            BorringTimer += Time.deltaTime;
            // After 20 s the chase ends; a held item is unparented and handed back to physics with
            // a short grab animation.
            if (BorringTimer > 20f)
            {
                Target = null;
                BorringTimer = 0f;
                if (transform.childCount == 1)
                {
                    GrabedItem.transform.SetParent(null);
                    GrabedItem.GetComponent<Rigidbody>().isKinematic = false;
                    anim.SetBool("Grab", true);
                    Invoke("DisableGrab", 0.3f);
                    GrabedItem = null;
                }
            }
            return;
        }
        if (!isOpen)
        {
            ikdp.SetTargetPosition(StartEndPoint);
            if (Vector3.Distance(Origin.position, StartEndPoint) < NeckLenght)
            {
                Origin.position -= Origin.up * Time.deltaTime * 2f;
            }
        }
        else
        {
            ikdp.SetTargetPosition(StartEndPoint + PositionToEat);
            if (Vector3.Distance(Origin.position, StartEndPoint + PositionToEat) < NeckLenght)
            {
                Origin.position -= Origin.up * Time.deltaTime * 2f;
            }
            if (Vector3.Distance(Origin.position, StartEndPoint + PositionToEat) > NeckLenght)
            {
                Origin.position += Origin.up * Time.deltaTime * 2f;
            }
        }
        if (doGoBack)
        {
            // Sinks 2 units per second; GoBack zeroed the timer, so the head is destroyed 5 s
            // later.
            Origin.position -= Origin.up * Time.deltaTime * 2f;
            BorringTimer += Time.deltaTime;
            if (BorringTimer >= 5f)
            {
                Destroy(gameObject);
            }
        }
    }

    public void GoBack()
    {
        doGoBack = true;
        BorringTimer = 0f;
    }
    public void SetID(int id)
    {
        ID = id;
        // StartOrigin, the base of the rise limit in Update, is captured here, so it stays the
        // zero vector until SetID runs.
        StartOrigin = Origin.position;
    }
    public void SetTarget(Transform target,string name = "")
    {
        Target = target;
        ObjectToGrab = name;
    }

    public bool HasTarget()
    {
        return Target != null || GrabedItem != null;
    }

    private void DisableGrab()
    {
        anim.SetBool("Grab", false);
    }
    /// <summary>
    /// Runs 0.6 s after contact: an item more than 3 units away is dropped and the chase ended;
    /// otherwise it is parented, kinematic, at the head, ABController is told, and HydraManager
    /// sends the head to a wandering point.
    /// </summary>
    private void Grab()
    {
        if (GrabedItem != null)
        {
            if (Vector3.Distance(transform.position, GrabedItem.transform.position) > 3f)
            {
                GrabedItem = null;
                BorringTimer = 20f;
                return;
            }
            AudioSource.PlayClipAtPoint(CatchSound, transform.position);
            GrabedItem.transform.SetParent(transform);
            GrabedItem.transform.localPosition = Vector3.zero;
            GrabedItem.GetComponent<Rigidbody>().isKinematic = true;
            ObjectToGrab = "";
            Target = null;
            AB.CheckGrabedItem();
            Manager.NewTarget(ID);
        }
    }

    public bool isOpenMouth()
    {
        return isOpen;
    }
    public void GoToAB()
    {
        SetTarget(AB.transform, "Applebloom");
    }
    public void OpenMouth()
    {
        // Shifts the head one unit down and schedules CloseMouth in 5 s, which shifts it back up,
        // so each open must be matched by exactly one close.
        transform.localPosition += Vector3.down;
        isOpen = true;
        anim.SetBool("Open", true);
        Invoke("CloseMouth", 5f);
    }
    private void CloseMouth()
    {
        transform.localPosition += Vector3.up;
        isOpen = false;
        anim.SetBool("Open", false);
    }

    private void SwitchBetween(string name,string tag,GameObject other)
    {
        // Called on every physics step while touching, so the Grab invoke is guarded against
        // stacking; a name match starts a grab only when nothing is held.
        if ((GrabedItem == null) && (name == ObjectToGrab))
        {
            GrabedItem = other;
            anim.SetBool("Grab", true);
            BorringTimer = 0f;
            Invoke("DisableGrab", 0.3f);
            if(!IsInvoking("Grab")) Invoke("Grab", 0.6f);
        }
        switch (tag)
        {
            case "WanderingPoint":
                // Within 4 units of the wandering point the carried item is dropped; a head
                // without a single child only forgets its item and target.
                if ((Target != null) && GrabedItem != null && (Vector3.Distance(Target.position, transform.position) < 4f))
                {
                    if (transform.childCount == 1)
                    {
                        GrabedItem.transform.SetParent(null);
                        GrabedItem.GetComponent<Rigidbody>().isKinematic = false;
                        Target = null;
                        anim.SetBool("Grab", true);
                        Invoke("DisableGrab", 0.3f);
                        GrabedItem = null;
                    }
                    else
                    {
                        Target = null;
                        GrabedItem = null;
                    }
                }
                break;
            case "Cupcake":
                if (isOpen)
                {
                    Destroy(other);
                    hunger -= 1;
                    AudioSource.PlayClipAtPoint(EatSound, transform.position);
                    if (hunger == 0)
                    {
                        Origin.GetComponent<HydraFaceControll>().SatisfiedFace();
                        // The pending CloseMouth is cancelled before closing now, so the head is
                        // not shifted up twice.
                        CancelInvoke("CloseMouth");
                        CloseMouth();
                        Manager.SatisfiedHydra(ID);
                    }
                }
                else
                {
                    Origin.GetComponent<HydraFaceControll>().MakeBlink();
                    AudioSource.PlayClipAtPoint(OffenseSound, transform.position);
                    other.GetComponent<CupcakeControll>().ManualDestroy();
                    // Hitting a closed mouth rejects the cupcake and ends any current chase on the
                    // next frame.
                    BorringTimer = 20f;
                }
                break;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        SwitchBetween(other.name, other.tag, other.gameObject);
    }
}
