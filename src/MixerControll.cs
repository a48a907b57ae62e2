/*
 * Holds one bowl at BowlPoint: SetBowl parents it there with its colliders off, starts the work
 * animation, particles and sound, and marks it ready after 5 s. GetBowl hands the bowl out only
 * when ready, turning its colliders back on. While a bowl is set, Update calls CheckBowl, which
 * resets the mixer once the bowl has left BowlPoint, plays the bowl's particles and hides its
 * Dough child.
 */
using UnityEngine;

public class MixerControll : MonoBehaviour
{
    [SerializeField] 
    private Transform BowlPoint;
    private Animator anim;
    private AudioSource sound;
    private ParticleSystem partice;
    private GameObject Bowl;
    
    private bool isReady;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        sound = GetComponentInChildren<AudioSource>();
        partice = transform.GetComponentInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Bowl != null)
        {
            CheckBowl();
        }
    }

    public void SetBowl(GameObject bowl)
    {
        Bowl = bowl;
        Bowl.transform.SetParent(BowlPoint);
        Bowl.transform.localPosition = Vector3.zero;
        Bowl.transform.rotation = Quaternion.identity;
        foreach (var collider in Bowl.GetComponents<Collider>())
        {
            collider.enabled = false;
        }
        anim.SetBool("Work", true);
        partice.Play();
        if(!sound.isPlaying) sound.Play();
        // A MakeReady still due for a bowl that was pulled off is dropped, and its ready mark too.
        CancelInvoke("MakeReady");
        isReady = false;
        Invoke("MakeReady", 5f);
    }

    private void MakeReady()
    {
        anim.SetBool("Work", false);
        partice.Stop();
        isReady = true;
    }

    public GameObject GetBowl()
    {
        // Bowl is checked as well because a pending MakeReady can still set isReady after
        // CheckBowl has cleared the bowl.
        if (isReady && Bowl!=null)
        {
            isReady = false;
            foreach (var collider in Bowl.GetComponents<Collider>())
            {
                collider.enabled = true;
            }
            GameObject bowl = Bowl;
            Bowl = null;
            return bowl;
        }
        return null;
    }

    public void CheckBowl()
    {
        // An empty BowlPoint means the bowl was reparented elsewhere, for example by a hydra grab.
        if (BowlPoint.childCount == 0 && Bowl!=null)
        {
            Bowl.GetComponentInChildren<ParticleSystem>().Play();
            Bowl.transform.Find("Dough").gameObject.SetActive(false);
            Bowl = null;
            isReady = false;
        }
    }
}
