/*
 * Holds one pan at a fixed point in the oven, bakes it on a timer, and hands it back once it is
 * done. SetPan attaches the pan, starts the "Work" animation and the sound, and schedules
 * MakeReady five seconds later. MakeReady swaps the raw cupcakes for baked ones and sets the ready
 * flag that GetPan needs before it releases the pan. Update calls CheckPan every frame while a pan
 * is held, so the oven resets if the pan leaves PanPoint early.
 */
using UnityEngine;

public class OvenControll : MonoBehaviour
{
    /// <summary>
    /// Parent and pose the pan takes while it is in the oven.
    /// </summary>
    [SerializeField] private Transform PanPoint;
    private Animator anim;
    private AudioSource sound;
    private GameObject Pan;
    /// <summary>
    /// Set only by MakeReady; GetPan and CheckPan clear it.
    /// </summary>
    private bool isReady;

    private void Start()
    {
        anim = GetComponent<Animator>();
        sound = GetComponentInChildren<AudioSource>();
    }

    private void Update()
    {
        if (Pan != null) {
            CheckPan();
        }
    }

    public void SetPan(GameObject pan) {
        Pan = pan;
        Pan.transform.SetParent(PanPoint);
        Pan.transform.localPosition = Vector3.zero;
        Pan.transform.localRotation = PanPoint.localRotation;
        anim.SetBool("Work", true);
        // Checking isPlaying keeps a second pan from restarting a clip that is already playing.
        if (!sound.isPlaying) {
            sound.Play();
        }
        // Cancelled by CheckPan if the pan is taken before the five seconds pass.
        Invoke("MakeReady", 5f);
    }

    private void MakeReady() {
        isReady = true;
        // Expects the pan to have children named RawCupcakes and BakedCupcakes.
        Pan.transform.Find("RawCupcakes").gameObject.SetActive(false);
        Pan.transform.Find("BakedCupcakes").gameObject.SetActive(true);
        anim.SetBool("Work", false);
    }

    /// <summary>
    /// Returns null and keeps the pan until the bake is done; after a hand-off, the oven is empty
    /// and not ready.
    /// </summary>
    public GameObject GetPan() {
        if (isReady && Pan != null) {
            isReady = false;
            GameObject pan = Pan;
            Pan = null;
            return pan;
        }
        return null;
    }

    public void CheckPan() {
        // A pan removed from PanPoint by other code counts as taken; its baked cupcakes are hidden
        // and the oven resets, its bake no longer due.
        if(PanPoint.childCount == 0 && Pan != null) {
            Pan.transform.Find("BakedCupcakes").gameObject.SetActive(false);
            Pan = null;
            isReady = false;
            CancelInvoke("MakeReady");
        }
    }
}
