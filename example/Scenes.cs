using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// The engine's part of loading the Menu and Game scenes, in place of the scene files: the objects,
/// their serialized fields and the scenes' wiring. Art is a blank placeholder: an object, with its
/// collider where it is touched. The fields below are what the host prints.
/// </summary>
public static class Scenes
{
    public static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
    public static Image Fade;
    public static GameObject Applebloom, Bubble, PauseMenu, Plate, ItemPoint, Mixer, Oven, Bowl, Pan;
    public static GameObject[] Faces, Views;
    public static TMP_Text PinkieText, PauseLabel;
    public static Material FaceMaterial;
    public static PlayableDirector Cutscene;
    public static AudioSource Music;
    public static readonly List<HydraController> Heads = new List<HydraController>();

    public static void Register()
    {
        Engine.RegisterScene("Menu", BuildMenu);
        Engine.RegisterScene("Game", BuildGame);
    }

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    static GameObject Obj(string name, Vector3 at, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = at;
        g.SetActive(active);
        return g;
    }

    static Collider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        var c = g.AddComponent<Collider>();
        c.size = size;
        c.isTrigger = trigger;
        return c;
    }

    static GameObject Solid(string name, Vector3 at, Vector3 size, GameObject parent = null)
    {
        var g = Obj(name, at, parent);
        Box(g, size);
        return g;
    }

    static ParticleSystem Particles(string name, GameObject parent) => Obj(name, Vector3.zero, parent).AddComponent<ParticleSystem>();

    static AudioSource Sound(GameObject g, string clip, float length = 1f)
    {
        var s = g.AddComponent<AudioSource>();
        s.clip = new AudioClip(clip, length);
        return s;
    }

    static Button Button(string name, System.Action click, GameObject parent = null)
    {
        var b = Obj(name, Vector3.zero, parent).AddComponent<Button>();
        b.onClick.AddListener(click);
        return Buttons[name] = b;
    }

    static FadeInOut MakeFade()
    {
        var g = Obj("Fade", Vector3.zero);
        Fade = g.AddComponent<Image>();
        return g.AddComponent<FadeInOut>().Set("image", Fade);
    }

    static void BuildMenu()
    {
        Buttons.Clear();
        var fade = MakeFade();
        Button("Start", fade.StartGame);
        Button("Exit", fade.ExitGame);
        Button("Rus", fade.LanguageRus);
        fade.Set("En", Button("En", fade.LanguageEn));
    }

    static void BuildGame()
    {
        Buttons.Clear();
        Heads.Clear();
        Solid("Floor", V(1.5f, -0.5f, 1), V(33, 1, 30));
        var fade = MakeFade();
        var clip = new Dictionary<string, AudioClip>();
        foreach (var name in new[] { "music120", "music140", "music160" }) clip[name] = new AudioClip(name, 180f);
        foreach (var name in new[] { "throw", "kiai", "jump", "fall", "slide", "bowl pick", "pan pick", "eat", "offense", "catch" })
            clip[name] = new AudioClip(name, 0.5f);
        Music = Obj("MusicSource", Vector3.zero).AddComponent<AudioSource>();
        Music.clip = clip["music120"];
        Music.Play();

        // Pinkie's bubble, with her faces.
        var pinkie = Obj("Pinkie", Vector3.zero);
        Bubble = Obj("Bubble", Vector3.zero, pinkie);
        PinkieText = Obj("Text", Vector3.zero, Bubble).AddComponent<TMP_Text>();
        Faces = new[] { Obj("Speak", Vector3.zero, pinkie), Obj("Giggle", Vector3.zero, pinkie, false), Obj("Scary", Vector3.zero, pinkie, false) };
        var speech = pinkie.AddComponent<PinkieSpeech>().Set("Speach", Bubble).Set("mainText", PinkieText)
            .Set("Speak", Faces[0]).Set("Giggle", Faces[1]).Set("Scary", Faces[2]);

        PauseMenu = Obj("PauseMenu", Vector3.zero, null, false);
        PauseLabel = Obj("Label", Vector3.zero, PauseMenu).AddComponent<TMP_Text>();
        PauseLabel.text = "Меню";

        // The cupcake prefab: thrown from her hand, it bursts on a hit.
        var cupcake = Obj("Cupcake", Vector3.zero);
        cupcake.tag = "Cupcake";
        cupcake.AddComponent<Rigidbody>();
        Box(cupcake, V(0.3f, 0.3f, 0.3f));
        cupcake.AddComponent<MeshRenderer>();
        cupcake.AddComponent<CupcakeControll>().Set("particle", Particles("CupcakeBurst", cupcake));
        Engine.MakePrefab(cupcake);

        // Applebloom: the hip comes first among her bodies, so RagdollOff finds it at index 1.
        Applebloom = Obj("Applebloom", V(2, 1.2f, -6));
        var body = Applebloom.AddComponent<Rigidbody>();
        body.drag = 0.8f;
        Box(Applebloom, V(1, 2.4f, 1));
        Box(Applebloom, V(4, 2.4f, 4), true);
        var anim = Applebloom.AddComponent<Animator>();
        FaceMaterial = new Material { name = "ApplebloomFace" };
        Applebloom.AddComponent<FaceControll>().Set("FaceMaterial", FaceMaterial);
        GameObject Limb(string name, Vector3 at, GameObject parent)
        {
            var limb = Obj(name, at, parent);
            Box(limb, V(0.4f, 0.4f, 0.4f)).enabled = false;
            var limbBody = limb.AddComponent<Rigidbody>();
            limbBody.isKinematic = true;
            limbBody.mass = 10f;
            limbBody.drag = 1f;
            return limb;
        }
        var hip = Limb("Hip", V(0, -0.4f, -0.3f), Applebloom);
        var neck = Obj("Neck", V(0, 0.6f, 0.6f), hip);
        var head = Obj("Head", V(0, 0.4f, 0.2f), neck);
        Limb("FrontLegs", V(0, -0.9f, 0.45f), Applebloom);
        Limb("BackLegs", V(0, -0.9f, -0.95f), Applebloom);
        ItemPoint = Obj("ItemPoint", V(0, 0, 1.5f), Applebloom);
        var views = Obj("Views", V(0, 0, 1.5f), Applebloom);
        Views = new GameObject[7];
        string[] viewNames = { "EggIB", "FlourIB", "SugarIB", "ButterIB", "DoughIB", "RawPan", "BakedPan" };
        for (int i = 0; i < 7; i++) Views[i] = Obj(viewNames[i], Vector3.zero, views, false);
        Plate = Obj("Plate", V(0.85f, 0, 1), Applebloom, false);
        var onPlate = new List<GameObject>();
        for (int i = 1; i <= 8; i++) onPlate.Add(Obj("PlateCupcake" + i, Vector3.zero, Plate));
        foreach (var (name, x, z) in new[] { ("HoofFL", -0.3f, 0.35f), ("HoofFR", 0.3f, 0.35f), ("HoofBL", -0.3f, -0.35f), ("HoofBR", 0.3f, -0.35f) })
        {
            var hoof = Obj(name, V(x, -1.1f, z), Applebloom);
            Sound(hoof, "clop", 0.2f);
            hoof.AddComponent<HoofClop>().Set("height", 0.3f);
        }
        var ab = Applebloom.AddComponent<ABController>();
        ab.Set("fadeOut", fade).Set("Pause", PauseMenu).Set("MusicSource", Music).Set("pinkieSpeech", speech).Set("anim", anim)
            .Set("music120", clip["music120"]).Set("music140", clip["music140"]).Set("music160", clip["music160"])
            .Set("speed", 15f).Set("jumpForce", 6f).Set("rotatesence", 1f).Set("NeckBone", neck.transform).Set("HeadBone", head.transform)
            .Set("Cupcake", cupcake).Set("Plate", Plate).Set("CupcakesOnPlate", onPlate).Set("ItemPoint", ItemPoint.transform)
            .Set("ThrowSound", clip["throw"]).Set("KiaiSound", clip["kiai"]).Set("JumpSound", clip["jump"]).Set("FallSound", clip["fall"])
            .Set("SlideSound", clip["slide"]).Set("BowlPickSound", clip["bowl pick"]).Set("PanPickSound", clip["pan pick"]);
        for (int i = 0; i < 7; i++) ab.Set(viewNames[i], Views[i]);
        Button("Menu", ab.BackToMenu, PauseMenu);

        var camera = Obj("Main Camera", V(0, 7, -15));
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(30, 0, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFolowing>().Set("Target", Applebloom.transform).Set("Smoothness", 3f);

        // The kitchen: the ingredients along the south and east, the mixer, pan, oven and table to the north.
        Solid("BowlCounter", V(4, 0.5f, -10), V(2, 1, 2));
        var bowl = Bowl = Obj("Bowl", V(4, 1.25f, -10));
        bowl.AddComponent<Rigidbody>();
        Box(bowl, V(0.8f, 0.5f, 0.8f));
        Particles("BowlSpill", bowl);
        Obj("Dough", Vector3.zero, bowl);
        foreach (var (name, x, z) in new[] { ("EggPack", 9f, -10f), ("FlourSack", 14f, -10f), ("SugarPackage", 14f, -5f), ("Butter", 14f, 0f) })
        {
            var pack = Solid(name, V(x, 0.5f, z), V(1, 1, 1));
            Particles(name + "Particles", pack);
            Sound(pack, name + " sound");
        }
        Mixer = Solid("Mixer", V(14, 0.75f, 5), V(1.5f, 1.5f, 1.5f));
        Mixer.AddComponent<Animator>();
        Sound(Mixer, "mixer", 5f);
        Particles("MixerParticles", Mixer);
        var mixer = Mixer.AddComponent<MixerControll>().Set("BowlPoint", Obj("BowlPoint", V(0, 1, 0), Mixer).transform);
        Solid("PanCounter", V(9, 0.5f, 10), V(2, 1, 2));
        var pan = Pan = Obj("CupcakePan", V(9, 1.1f, 10));
        pan.AddComponent<Rigidbody>();
        Box(pan, V(1, 0.2f, 1));
        Obj("RawCupcakes", Vector3.zero, pan, false);
        Obj("BakedCupcakes", Vector3.zero, pan, false);
        Particles("PanSpill", pan);
        Oven = Solid("Oven", V(4, 0.75f, 10), V(2, 1.5f, 2));
        Oven.AddComponent<Animator>();
        Sound(Oven, "oven", 5f);
        var oven = Oven.AddComponent<OvenControll>().Set("PanPoint", Obj("PanPoint", V(0, 0.3f, 0), Oven).transform);
        var table = Solid("Table", V(0, 0.5f, 10), V(3, 1, 2));
        Particles("TableConfetti", table);
        Particles("TableSparkles", table);

        var falling = Obj("FallingTrigger", V(0, -20, 0));
        Box(falling, V(300, 2, 300), true);
        falling.AddComponent<FallingTrigger>();
        Obj("Respawn", V(2, 40, -4), falling);

        // The hydra: four necks of four joints rising at the kitchen's north-west; each head opens
        // its mouth where a cupcake thrown from (0, 0) flies, W+A, A, W and W+D, and every head
        // reaches the wandering points.
        var manager = Obj("HydraManager", Vector3.zero).AddComponent<HydraManager>();
        var wandering = new List<Transform>();
        foreach (var at in new[] { V(-1, 7, 5), V(-4, 7, 7), V(-3, 7, 4) })
        {
            var point = Obj("WanderingPoint", at);
            point.tag = "WanderingPoint";
            Box(point, V(1, 1, 1), true);
            wandering.Add(point.transform);
        }
        Vector3[] bases = { V(-10.83f, 0, 9.63f), V(-14.45f, 0, -0.85f), V(-0.85f, 0, 14.45f), V(9.63f, 0, 10.83f) };
        Vector3[] mouths = { V(-8, 5.3f, 6.8f), V(-10.45f, 5.3f, -0.85f), V(-0.85f, 5.3f, 10.45f), V(6.8f, 5.3f, 8) };
        var headObjects = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            var origin = Obj("HydraNeck" + (i + 1), bases[i]);
            origin.AddComponent<HydraFaceControll>().Set("FaceMaterial", new Material { name = "HydraFace" + (i + 1) });
            var joints = new Transform[4];
            var parent = origin;
            for (int j = 0; j < 4; j++) joints[j] = (parent = Obj("Joint" + j, j == 0 ? Vector3.zero : V(0, 5, 0), parent)).transform;
            var hydraHead = Obj("HydraHead" + (i + 1), Vector3.zero, parent);
            Box(hydraHead, V(4, 4, 4), true);
            hydraHead.AddComponent<Rigidbody>().isKinematic = true;
            var target = Obj("HydraTarget" + (i + 1), bases[i] + V(0, 15, 0));
            var ik = origin.AddComponent<IKDP>().Set("Target", target.transform).Set("Joint", joints).Set("Smooth", 40f).Set("Tolerance", 0.05f);
            Heads.Add(hydraHead.AddComponent<HydraController>().Set("ikdp", ik).Set("Origin", origin.transform)
                .Set("anim", hydraHead.AddComponent<Animator>()).Set("PositionToEat", mouths[i] - target.transform.position)
                .Set("EatSound", clip["eat"]).Set("OffenseSound", clip["offense"]).Set("CatchSound", clip["catch"]));
            headObjects.Add(hydraHead);
        }
        manager.Set("ObjectsToGrab", new List<Transform> { bowl.transform, pan.transform }).Set("WanderingPosition", wandering)
            .Set("HydraHeads", new List<HydraController>(Heads)).Set("HydrasObjects", headObjects).Set("oven", oven).Set("mixer", mixer);

        Cutscene = Obj("Cutscene", Vector3.zero).AddComponent<PlayableDirector>();
        Cutscene.duration = 8;
        Cutscene.stopped += director => manager.StartManager();
        ab.Set("cutScene", Cutscene);
    }
}
