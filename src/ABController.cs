/*
 * Drives a physics-based player character: it moves, jumps, throws carried items and picks up or
 * hands over kitchen objects. Items are matched by object name while the player stands in a
 * trigger. Held state lives in Bowl, Pan and Plate, plus indicator objects whose active flags
 * record the bowl's contents and the pan's state. SwitchBetween advances these through bowl,
 * ingredients, mixer, pan, oven and table, which yields a plate of cupcakes that Throw launches
 * one at a time. StartDisable blocks throwing until CutsceneEnd clears it; EndHydra sets it again
 * and schedules EndGame. A hard collision turns the body into a ragdoll that RagdollOff undoes two
 * seconds later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

public class ABController : MonoBehaviour
{
    /// <summary>
    /// True blocks throwing. CutsceneEnd clears it and EndHydra sets it again; at the table it also
    /// decides whether the cutscene starts.
    /// </summary>
    bool StartDisable = true;
    /// <summary>
    /// Cupcakes left on the plate. It indexes CupcakesOnPlate from the end, so that list needs at
    /// least 8 entries; the table resets it to 8.
    /// </summary>
    int CupcakesCount = 8;

    [SerializeField]
    FadeInOut fadeOut;
    [SerializeField]
    GameObject Pause;
    [SerializeField]
    PlayableDirector cutScene;
    [SerializeField]
    AudioSource MusicSource;
    [SerializeField]
    AudioClip music120, music140, music160;
    [SerializeField]
    PinkieSpeech pinkieSpeech;
    [SerializeField]
    Animator anim;
    CameraFolowing camF;
    [SerializeField]
    float speed, jumpForce, rotatesence;
    [SerializeField]
    Transform NeckBone, HeadBone;
    /// <summary>
    /// Rest rotations captured in Start and written back in RagdollOff, because ragdoll physics
    /// leaves these bones wherever they fell.
    /// </summary>
    Quaternion OriginNeck, OriginHead;
    [SerializeField]
    GameObject EggIB, FlourIB, SugarIB, ButterIB, DoughIB,
    RawPan, BakedPan, Cupcake, Plate;
    [SerializeField]
    List<GameObject> CupcakesOnPlate;
    Vector2 direction;
    [SerializeField]
    Transform ItemPoint;
    Rigidbody rig;
    /// <summary>
    /// The carried objects, parented under ItemPoint while held; null when nothing of that kind is
    /// carried.
    /// </summary>
    GameObject Bowl, Pan;
    /// <summary>
    /// Cooldown flags: canThrow is re-armed by CanThrow, canJump by CanJump, and canSlide lets the
    /// slide sound play once per stop.
    /// </summary>
    bool canThrow = true;
    bool canJump = true;
    bool canSlide = true;
    
    [SerializeField]
    AudioClip ThrowSound;
    [SerializeField]
    AudioClip KiaiSound;
    [SerializeField]
    AudioClip JumpSound;
    [SerializeField]
    AudioClip FallSound;
    [SerializeField]
    AudioClip SlideSound;
    [SerializeField]
    AudioClip BowlPickSound;
    [SerializeField]
    AudioClip PanPickSound;

    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        rig = GetComponent<Rigidbody>();
        OriginHead = HeadBone.localRotation;
        OriginNeck = NeckBone.localRotation;
        camF = Camera.main.GetComponent<CameraFolowing>();

        // Only the value 1 changes the pause menu label; any other stored value, or none, keeps
        // the scene's text.
        if (PlayerPrefs.GetInt("lang") == 1)
        {
            Pause.GetComponentInChildren<TMPro.TMP_Text>(true).text = "Menu";
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Pausing sets timeScale to 0, which halts physics steps and scaled-time Invoke timers,
        // and pauses the music and cutscene alongside; resuming reverses all four.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Pause.activeSelf)
            {
                MusicSource.Play();
                Pause.SetActive(false);
                Time.timeScale = 1f;
                cutScene.Resume();
            }
            else
            {
                MusicSource.Pause();
                Pause.SetActive(true);
                Time.timeScale = 0f;
                cutScene.Pause();
            }
        }
        // While paused, a click on the pause menu or a jump key does not act behind it.
        if (Pause.activeSelf) return;

        // Mouse button and LeftControl throw only when the cooldown is over and throwing has been
        // enabled by CutsceneEnd.
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.LeftControl))
        {
            if (canThrow && !StartDisable)
            {
                Throw();
            }
        }

        // ResetInputAxes clears all input for the rest of this frame. It runs even while
        // StartDisable is set, so the press is used up either way.
        if(Input.GetAxis("Fire3") == 1f && canThrow)
        {
            Input.ResetInputAxes();
            if (!StartDisable)
            {
                Throw();
            }
        }


        // While airborne, the animation speed values and jump input are skipped for this frame.
        if (AirboirnCheck())
        {
            anim.SetBool("Airborn", true);
            anim.SetBool("Jump", false);
            return;
        }
        // Velocity is divided by 6 and clamped to 0..1, e.g. speed 3 gives 0.5 and speed 6 or more
        // gives 1.
        anim.SetFloat("Acceleration", Mathf.Clamp(rig.velocity.magnitude / 6, 0.0f, 1f));
        anim.SetFloat("Speed", rig.velocity.magnitude);

        // The 0.3 s re-arm timer starts only on a grounded frame, so a jump can't be repeated
        // until 0.3 s after landing. IsInvoking keeps timers from stacking.
        if(!canJump && !IsInvoking("CanJump"))
        {
            Invoke("CanJump", 0.3f);
        }

        anim.SetBool("Airborn", false);

        // Axis and key jumps both go through StartJump, which ignores the request while canJump is
        // false.
        if(Input.GetAxis("Jump") == 1f)
        {
            Input.ResetInputAxes();
            StartJump();
        }

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.RightShift))
        {
            StartJump();
        }
    }

    public void BackToMenu()
    {
        // A load from the pause menu would otherwise carry timeScale 0 into the next scene.
        Time.timeScale = 1f;
        SceneManager.LoadScene("Menu");
    }

    void CanThrow()
    {
        canThrow = true;
        anim.SetBool("Throw", false);
    }

    void CanJump()
    {
        canJump = true;
    }

    void StartJump()
    {
        if (canJump)
        {
            rig.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
            anim.SetBool("Jump", true);
            canJump = false;
            AudioSource.PlayClipAtPoint(JumpSound,transform.position);
        }
    }

    /// <summary>
    /// Only one branch runs per call, in priority order: the plate's cupcakes first, then a held
    /// bowl, then a held pan.
    /// </summary>
    void Throw()
    {
        if (Plate.activeSelf)
        {
            // The spawn point is offset in the player's local space (left, down and forward) and
            // launched with an impulse of 20 forward plus 10 up.
            GameObject temp = Instantiate(Cupcake, transform.position + transform.TransformDirection(-0.85f,-0.4f,1.45f), Quaternion.identity);
            temp.GetComponent<Rigidbody>().AddForce(transform.forward * 20 + Vector3.up * 10, ForceMode.Impulse);
            canThrow = false;
            anim.SetBool("Throw", true);
            Invoke("CanThrow", 0.35f);
            // Hides the last visible cupcake. With a count of 8, index 7 is hidden and the count
            // drops to 7; at a count of 1, index 0 is hidden and the plate goes away.
            CupcakesOnPlate[CupcakesCount-1].SetActive(false);
            CupcakesCount--;
            if (CupcakesCount == 0)
            {
                Plate.SetActive(false);
            }
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Active);
            AudioSource.PlayClipAtPoint(ThrowSound, transform.position);
            AudioSource.PlayClipAtPoint(KiaiSound, transform.position);
        }
        else if (Bowl != null)
        {
            // A released bowl is unparented, gets physics back and is pushed 15 forward. Its
            // particles play only if any content indicator was active.
            Bowl.transform.SetParent(null);
            Bowl.GetComponent<Rigidbody>().isKinematic = false;
            Bowl.GetComponent<Rigidbody>().AddForce(transform.forward * 15, ForceMode.Impulse);
            if(EggIB.activeSelf || FlourIB.activeSelf || SugarIB.activeSelf || ButterIB.activeSelf || DoughIB.activeSelf)
            {
                Bowl.GetComponentInChildren<ParticleSystem>().Play();
            }
            Bowl = null;
            // Clearing every indicator empties the recorded contents, so the next bowl picked up
            // starts empty.
            EggIB.SetActive(false);
            FlourIB.SetActive(false);
            SugarIB.SetActive(false);
            ButterIB.SetActive(false);
            DoughIB.SetActive(false);
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Active);
            canThrow = false;
            anim.SetBool("Throw", true);
            Invoke("CanThrow", 0.35f);
            AudioSource.PlayClipAtPoint(ThrowSound, transform.position);
            AudioSource.PlayClipAtPoint(KiaiSound, transform.position);
        }
        else if (Pan != null)
        {
            Pan.transform.SetParent(null);
            Pan.GetComponent<Rigidbody>().isKinematic = false;
            Pan.GetComponent<Rigidbody>().AddForce(transform.forward * 15, ForceMode.Impulse);
            // Only a raw pan plays its particles; a baked pan is just cleared.
            if (RawPan.activeSelf)
            {
                RawPan.SetActive(false);
                Pan.GetComponentInChildren<ParticleSystem>().Play();
            }
            BakedPan.SetActive(false);
            Pan = null;
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Active);
            canThrow = false;
            anim.SetBool("Throw", true);
            Invoke("CanThrow", 0.35f);
            AudioSource.PlayClipAtPoint(ThrowSound, transform.position);
            AudioSource.PlayClipAtPoint(KiaiSound, transform.position);
        }
    }

    /// <summary>
    /// Enables throwing, starts the music160 clip and raises the camera's yaw cap from 0 to 15.
    /// </summary>
    public void CutsceneEnd()
    {
        StartDisable = false;
        MusicSource.clip = music160;
        MusicSource.Play();
        pinkieSpeech.SetSentence(7, 1);
        camF.SetNewXRotMax(15f);
    }

    /// <summary>
    /// Reverses CutsceneEnd: disables throwing, silences the music and drops the camera cap to 0.
    /// Ten seconds later it calls fadeOut.EndGame.
    /// </summary>
    public void EndHydra()
    {
        StartDisable = true;
        MusicSource.Stop();
        MusicSource.clip = null;
        pinkieSpeech.SetSentence(8, 1);
        camF.SetNewXRotMax(0f);
        Invoke("EndGame", 10f);
    }

    void EndGame()
    {
        fadeOut.EndGame();
    }

    /// <summary>
    /// An empty ItemPoint means the held object left the hand some other way. The references and
    /// indicators are cleared without unparenting the object or pushing it.
    /// </summary>
    public void CheckGrabedItem()
    {
        if(ItemPoint.childCount == 0)
        {
            if (Bowl != null)
            {
                if (EggIB.activeSelf || FlourIB.activeSelf || SugarIB.activeSelf || ButterIB.activeSelf || DoughIB.activeSelf)
                {
                    Bowl.GetComponentInChildren<ParticleSystem>().Play();
                }
                EggIB.SetActive(false);
                FlourIB.SetActive(false);
                SugarIB.SetActive(false);
                ButterIB.SetActive(false);
                DoughIB.SetActive(false);
                Bowl = null;
            }
            if (Pan != null)
            {

                if (RawPan.activeSelf)
                {
                    RawPan.SetActive(false);
                    Pan.GetComponentInChildren<ParticleSystem>().Play();
                }
                BakedPan.SetActive(false);
                Pan = null;
            }
            GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
        }
    }

    /// <summary>
    /// Direction has already turned the body, so force is applied along its own forward axis; in
    /// the air only a quarter of it is used.
    /// </summary>
    void FixedUpdate() 
    {
        Direction();
        
        if(direction.magnitude > 0.1f)
        {
            if (AirboirnCheck())
            {
                rig.AddRelativeForce(Vector3.forward * speed / 4f, ForceMode.Force);
            }
            else
            {
                rig.AddRelativeForce(Vector3.forward * speed, ForceMode.Force);
            }
        }    
    }

    void Direction()
    {
        // Analog axes and keys are combined. The key vector is normalized, so W+D gives about
        // (0.707, 0.707), and whichever source has the larger magnitude wins.
        direction = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

        Vector2 inputDir = Vector2.zero;
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            inputDir += Vector2.up;
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            inputDir += Vector2.down;
        }
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            inputDir += Vector2.left;
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            inputDir += Vector2.right;
        }

        inputDir.Normalize();
        if (direction.magnitude < inputDir.magnitude)
        {
            direction = inputDir;
        }

        // Caps stick input at magnitude 1; smaller values stay as they are for the dead-zone test
        // in FixedUpdate.
        if (direction.magnitude >= 1f)
        {
            direction.Normalize();
        }

        // Turning is skipped while the root is kinematic, as it is during the ragdoll.
        if (direction.magnitude > 0f && !rig.isKinematic)
        {
            Vector3 forwardTemp = camF.transform.forward;

            float cameraAngle = Mathf.Atan2(forwardTemp.x, forwardTemp.z) * Mathf.Rad2Deg;

            // Input angle is relative to camera yaw. Example: camera facing +Z gives 0, input
            // (1,0) gives atan2(1,0) = 90, so the body faces +X. Each call lerps halfway there.
            float targetAngle = (Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg) + cameraAngle;

            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(Vector3.up * targetAngle), 0.5f);
            anim.SetBool("Stop", false);
            canSlide = true;
        }
        else
        {
            // The slide sound plays once per stop, when the Animator is in the "Stop" clip; a
            // disabled Animator (the ragdoll) has no clip.
            // canSlide is re-armed as soon as there is movement input again.
            if(canSlide && anim.enabled && anim.GetCurrentAnimatorClipInfo(0)[0].clip.name == "Stop")
            {
                AudioSource.PlayClipAtPoint(SlideSound, transform.position);
                canSlide = false;
            }
            anim.SetBool("Stop", true);
        }
    }

    /// <summary>
    /// Held items are dropped with physics and no push, and the plate and its cupcakes are lost.
    /// Then the animated root hands off to the child bodies.
    /// </summary>
    void RagdollOn()
    {
        if (Bowl != null)
        {
            Bowl.transform.SetParent(null);
            Bowl.GetComponent<Rigidbody>().isKinematic = false;
            Bowl = null;
            EggIB.SetActive(false);
            FlourIB.SetActive(false);
            SugarIB.SetActive(false);
            ButterIB.SetActive(false);
            DoughIB.SetActive(false);
        }
        if (Pan != null)
        {
            Pan.transform.SetParent(null);
            Pan.GetComponent<Rigidbody>().isKinematic = false;
            RawPan.SetActive(false);
            BakedPan.SetActive(false);
            Pan = null;
        }

        if (Plate.activeSelf)
        {
            Plate.SetActive(false);
        }

        anim.enabled = false;
        foreach (Collider col in GetComponents<Collider>())
        {
            col.enabled = false;
        }
        rig.isKinematic = true;

        // Each child collider must have a Rigidbody on the same object. Each gets an impulse of 20
        // along the player's forward.
        foreach (Collider col in gameObject.GetComponentsInChildren<Collider>())
        {
            if(col.gameObject != gameObject)
            {
                col.enabled = true;
                col.GetComponent<Rigidbody>().isKinematic = false;
                col.GetComponent<Rigidbody>().AddForce(transform.forward * 20, ForceMode.Impulse);
            }
        }

        GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Dizzy);

        //Pinkie Sound Here
        AudioSource.PlayClipAtPoint(FallSound, transform.position);

        //Pinkie Speech bubble
        pinkieSpeech.SetSentence(0, 1);

        //CamSaking
        camF.StartShake();

    }

    /// <summary>
    /// Swaps physics back from the child bodies to the root in the reverse order of RagdollOn.
    /// </summary>
    void RagdollOff()
    {
        foreach (Collider col in gameObject.GetComponentsInChildren<Collider>())
        {
            if(col.gameObject != gameObject)
            {
                col.enabled = false;
                col.GetComponent<Rigidbody>().isKinematic = true;
            }
        }
        foreach (Collider col in GetComponents<Collider>())
        {
            col.enabled = true;
        }
        rig.isKinematic = false;
        HeadBone.localRotation = OriginHead;
        NeckBone.localRotation = OriginNeck;
        // GetComponentsInChildren lists the root's own Rigidbody first, so index 1 is the first
        // child body.
        Rigidbody HipRB = gameObject.GetComponentsInChildren<Rigidbody>()[1];
        // The root is moved to that body and lifted one unit, so the restored body doesn't start
        // inside the ground.
        transform.position = HipRB.transform.position;
        transform.Translate(Vector3.up);
        anim.enabled = true;
        GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);

    }

    /// <summary>
    /// Grounded if either of two 0.6-unit downward rays hits. One starts one unit below the pivot
    /// and the other one unit below and one unit forward, so ground within 1.6 units counts.
    /// </summary>
    private bool AirboirnCheck()
    {
        Vector3 rayPos = transform.position + Vector3.down;
        RaycastHit hit;

        if (Physics.Raycast(rayPos, Vector3.down, out hit, 0.6f))
        {
            Debug.DrawLine(rayPos, hit.point, Color.red);
            return false;
        }
        Debug.DrawRay(rayPos, Vector3.down * 0.6f, Color.green);

        rayPos = transform.position + Vector3.down + transform.forward;
        if (Physics.Raycast(rayPos, Vector3.down, out hit, 0.6f))
        {
            Debug.DrawLine(rayPos, hit.point, Color.red);
            return false;
        }
        Debug.DrawRay(rayPos, Vector3.down * 0.6f, Color.green);

        return true;
    }

    /// <summary>
    /// Dispatch is on the exact object name, so scene objects must be named to match these cases.
    /// OnTriggerStay repeats calls while the key is held, so each case must tolerate being called
    /// again.
    /// </summary>
    void SwitchBetween(string name, GameObject other)
    {
        // This check runs on every call before the switch, so sentence 3 is set again for each
        // repeated call while all four ingredients are present.
        if (EggIB.activeSelf && FlourIB.activeSelf && SugarIB.activeSelf && ButterIB.activeSelf)
        {
            pinkieSpeech.SetSentence(3, 1);
        }

        switch (name)
        {
            case "Bowl":
                // A bowl is taken only with empty hands. Making it kinematic lets it ride
                // ItemPoint instead of falling.
                if(Bowl == null && Pan == null)
                {
                    pinkieSpeech.SetSentence(2, 1);
                    Bowl = other;
                    Bowl.transform.parent = ItemPoint;
                    Bowl.transform.localPosition = Vector3.zero;
                    Bowl.transform.rotation = Quaternion.identity;
                    Bowl.GetComponent<Rigidbody>().isKinematic = true;
                    GetComponent<FaceControll>().SetFace(FaceControll.FaceState.UpEyes);
                    AudioSource.PlayClipAtPoint(BowlPickSound, transform.position);
                }
                break;
            case "EggPack":
                if (Bowl != null)
                {
                    EggIB.SetActive(true);
                    // The isPlaying guards stop repeated calls from restarting the source's effect
                    // and sound.
                    if (!other.GetComponentInChildren<ParticleSystem>().isPlaying)
                        other.GetComponentInChildren<ParticleSystem>().Play();
                    if (!other.GetComponentInChildren<AudioSource>().isPlaying)
                        other.GetComponentInChildren<AudioSource>().Play();
                }
                break;
            case "FlourSack":
                if (Bowl != null)
                {
                    FlourIB.SetActive(true);
                    other.GetComponentInChildren<ParticleSystem>().Play();
                    if (!other.GetComponentInChildren<AudioSource>().isPlaying)
                        other.GetComponentInChildren<AudioSource>().Play();
                }
                break;
            case "SugarPackage":
                if (Bowl != null)
                {
                    SugarIB.SetActive(true);
                    other.GetComponentInChildren<ParticleSystem>().Play();
                    if (!other.GetComponentInChildren<AudioSource>().isPlaying)
                        other.GetComponentInChildren<AudioSource>().Play();
                }
                break;
            case "Butter":
                if (Bowl != null)
                {
                    ButterIB.SetActive(true);
                    other.GetComponentInChildren<ParticleSystem>().Play();
                    if (!other.GetComponentInChildren<AudioSource>().isPlaying)
                        other.GetComponentInChildren<AudioSource>().Play();
                }
                break;
            case "Mixer":

                // A full bowl is handed to the mixer and marked as dough. Afterwards, with no bowl
                // in hand, the mixer is asked for one; whatever it returns is carried again and
                // still shows dough.
                if (Bowl != null && EggIB.activeSelf && FlourIB.activeSelf && SugarIB.activeSelf && ButterIB.activeSelf)
                {
                    other.GetComponent<MixerControll>().SetBowl(Bowl);
                    EggIB.SetActive(false);
                    FlourIB.SetActive(false);
                    SugarIB.SetActive(false);
                    ButterIB.SetActive(false);
                    DoughIB.SetActive(true);
                    Bowl = null;
                    GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
                }
                if (Bowl == null)
                {
                    Bowl = other.GetComponent<MixerControll>().GetBowl();
                    if(Bowl != null)
                    {
                        Bowl.transform.SetParent(ItemPoint);
                        Bowl.transform.localPosition = Vector3.zero;
                        Bowl.transform.rotation = Quaternion.identity;
                        GetComponent<FaceControll>().SetFace(FaceControll.FaceState.UpEyes);
                        AudioSource.PlayClipAtPoint(BowlPickSound, transform.position);
                        pinkieSpeech.SetSentence(4, 1);
                    }
                }
                break;
            case "CupcakePan":
                // Needs a dough bowl. The bowl is dropped with physics and no push, and the pan is
                // taken and marked raw.
                if (Bowl != null && DoughIB.activeSelf)
                {
                    RawPan.SetActive(true);
                    Bowl.transform.SetParent(null);
                    Bowl.GetComponent<Rigidbody>().isKinematic = false;
                    DoughIB.SetActive(false);
                    Bowl = null;
                    Pan = other;
                    Pan.transform.SetParent(ItemPoint);
                    Pan.transform.localPosition = Vector3.zero;
                    Pan.transform.localRotation = Quaternion.identity;
                    Pan.GetComponent<Rigidbody>().isKinematic = true;
                    AudioSource.PlayClipAtPoint(PanPickSound, transform.position);
                    GetComponent<FaceControll>().SetFace(FaceControll.FaceState.UpEyes);
                }
                break;
            case "Oven":
                // An unbaked held pan is given to the oven. Then, with empty hands, any pan the
                // oven returns is carried and shown as baked.
                if (Pan != null && !BakedPan.activeSelf)
                {
                    other.GetComponent<OvenControll>().SetPan(Pan);
                    Pan = null;
                    GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
                }
                if(Pan == null && Bowl == null)
                {
                    Pan = other.GetComponent<OvenControll>().GetPan();
                    if(Pan != null)
                    {
                        RawPan.SetActive(false);
                        BakedPan.SetActive(true);
                        Pan.transform.SetParent(ItemPoint);
                        Pan.transform.localPosition = Vector3.zero;
                        Pan.transform.localRotation = Quaternion.identity;
                        AudioSource.PlayClipAtPoint(PanPickSound, transform.position);
                        GetComponent<FaceControll>().SetFace(FaceControll.FaceState.UpEyes);
                        pinkieSpeech.SetSentence(5, 1);
                    }
                }
                break;
            case "Table":
                // A baked pan is dropped, and the plate fills with all its cupcakes and the count
                // resets to 8. The table needs at least two child particle systems.
                if(Pan != null && BakedPan.activeSelf)
                {
                    Pan.transform.SetParent(null);
                    Pan.GetComponent<Rigidbody>().isKinematic = false;
                    Pan = null;
                    BakedPan.SetActive(false);
                    Plate.SetActive(true);
                    foreach(GameObject CpCake in CupcakesOnPlate)
                    {
                        CpCake.SetActive(true);
                    }
                    CupcakesCount = 8;
                    GetComponent<FaceControll>().SetFace(FaceControll.FaceState.Normal);
                    other.GetComponentsInChildren<ParticleSystem>()[0].Play();
                    other.GetComponentsInChildren<ParticleSystem>()[1].Play();
                    pinkieSpeech.SetSentence(6, 3);
                    // On a delivery while throwing is still disabled, the cutscene starts and the
                    // music stops; CutsceneEnd later enables throwing.
                    if (StartDisable)
                    {
                        cutScene.Play();
                        MusicSource.Stop();
                        MusicSource.clip = null;
                    }
                }
                break;
        } 
    }


    /// <summary>
    /// Runs each physics step for each overlapping trigger. The two input checks are independent,
    /// so holding both calls SwitchBetween twice in one step.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if(Input.GetAxis("Fire1") == 1f)
        {
            SwitchBetween(other.name, other.gameObject);
        }

        if (Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.RightControl))
        {
            SwitchBetween(other.name, other.gameObject);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // A relative speed over 10 starts the ragdoll. The IsInvoking guard keeps a single
        // RagdollOff pending, so later hits don't extend the two seconds.
        if(collision.relativeVelocity.magnitude > 10f)
        {
            RagdollOn();
            if (!IsInvoking("RagdollOff"))
            {
                Invoke("RagdollOff", 2f);
            }
        }
    }
}
