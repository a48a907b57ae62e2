/*
 * Runs the hydra encounter: StartManager numbers the heads, opens four mouths and starts the loop.
 * While running, Update picks a random head each frame once the queue delay has passed and, if
 * that head is idle, rolls an action: fetch an object, open the mouth, go after ABController, or
 * nothing. Heads report back through NewTarget and SatisfiedHydra; when none remain, the satisfied
 * ones are sent back and the manager destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class HydraManager : MonoBehaviour
{
    [SerializeField]
    private List<Transform> ObjectsToGrab;
    [SerializeField]
    private List<Transform> WanderingPosition;
    [SerializeField]
    private List<HydraController> HydraHeads;
    [SerializeField]
    private List<GameObject> HydrasObjects;
    [SerializeField]
    private OvenControll oven;
    [SerializeField] 
    private MixerControll mixer;
    
    private float QueueTime = 5f;
    private float MainTimer = 0f;
    private bool isStart = false;

    private List<HydraController> HydrasSatisfied = new List<HydraController>();


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (isStart)
        {
            MainTimer += Time.deltaTime;
            if (HydraHeads.Count == 0)
            {
                foreach (var h in HydrasSatisfied)
                {
                    h.GoBack();
                }
                FindFirstObjectByType<ABController>().EndHydra();
                Destroy(gameObject);
                return;
            }
            // (int)MainTimer truncates, so with QueueTime 5 at start the first action waits for
            // MainTimer to reach 5.0; the first test keeps at least a second between actions.
            if ((MainTimer >= 1f) && ((int)MainTimer >= QueueTime))
            {
                int id = Random.Range(0, HydraHeads.Count);
                if (!HydraHeads[id].HasTarget() && !HydraHeads[id].isOpenMouth())
                {
                    // Integer roll 0 to 8: 0, 7 and 8 fetch (3 in 9), 1, 2, 5 and 6 open the mouth
                    // (4 in 9), 3 goes to ABController and 4 does nothing. Only fetch,
                    // go-to-ABController and case 2 restart the timer, so after the other cases
                    // another head is tried on the next frame.
                    switch (Random.Range(0, 9))
                    {
                        case 0:
                            GetTarget(id);
                            MainTimer = 0f;
                            // The integer Random.Range excludes its upper bound: with 3 heads the
                            // delay is 1 to 11 s.
                            QueueTime = Random.Range(1,4*HydraHeads.Count);
                            break;
                        case 1:
                            HydraHeads[id].OpenMouth();
                            break;
                        case 2:
                            HydraHeads[id].OpenMouth();
                            MainTimer = 0f;
                            QueueTime = Random.Range(1, 4 * HydraHeads.Count);
                            break;
                        case 3:
                            HydraHeads[id].GoToAB();
                            MainTimer = 0f;
                            QueueTime = Random.Range(1, 4 * HydraHeads.Count);
                            break;
                        case 4:
                            break;
                        case 5:
                            HydraHeads[id].OpenMouth();
                            break;
                        case 6:
                            HydraHeads[id].OpenMouth();
                            break;
                        case 7:
                            GetTarget(id);
                            MainTimer = 0f;
                            QueueTime = Random.Range(1, 4 * HydraHeads.Count);
                            break;
                        case 8:
                            GetTarget(id);
                            MainTimer = 0f;
                            QueueTime = Random.Range(1, 4 * HydraHeads.Count);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    public void StartManager()
    {
        SetIDs();
        isStart = true;
        FindFirstObjectByType<ABController>().CutsceneEnd();
        // Opens the mouths at indices 0 to 3, so at least four heads must be listed.
        for (var idx = 0;  idx < 4; ++idx)
        {
            HydraHeads[idx].OpenMouth();
        }
    }

    private void SetIDs()
    {
        for (int i = 0; i < HydraHeads.Count; i++)
        {
            HydraHeads[i].SetID(i);
        }
    }

    public void GetTarget(int id)
    {
        int idObject = Random.Range(0, ObjectsToGrab.Count);
        HydraHeads[id].SetTarget(ObjectsToGrab[idObject], ObjectsToGrab[idObject].name);
    }
    /// <summary>
    /// Called after a head grabs: the head carries the item to a random wandering point, and the
    /// mixer and oven check whether their bowl or pan was taken.
    /// </summary>
    public void NewTarget(int id)
    {
        int idObject = Random.Range(0, WanderingPosition.Count);
        HydraHeads[id].SetTarget(WanderingPosition[idObject]);
        mixer.CheckBowl();
        oven.CheckPan();
    }
    public void SatisfiedHydra(int id)
    {
        HydrasSatisfied.Add(HydraHeads[id]);
        // Removing a head shifts later indices down, so IDs are reassigned to keep each head's ID
        // equal to its list position.
        HydraHeads.RemoveAt(id);
        SetIDs();
    }
}
