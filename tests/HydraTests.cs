/*
 * Drives the hydra phase through the shared Game harness. Most tests reach the phase with
 * StartHydra, step frames with Run or the local RunUntil, and read private state of the heads, the
 * manager and AB's controller through Field. The checks cover how the phase starts, how far the
 * necks reach and how the base follows, which jobs the manager hands out, and grabbing, carrying
 * and dropping items. They also cover taking the bowl from her and giving up, throwing, feeding
 * and refusing, and the ending that returns to the menu. Heads are picked by index from
 * Scenes.Heads, so the tests depend on the scene's head order and placement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HydraTests : Game
{
    /// <summary>
    /// These properties are evaluated on every access, so each read finds the current objects
    /// rather than a cached one.
    /// </summary>
    static ABController Controller => AB.GetComponent<ABController>();
    static HydraManager Manager => Object.FindFirstObjectByType<HydraManager>();
    /// <summary>
    /// hunger, Target and GrabedItem are private fields read by name through Field, so renaming
    /// them in HydraController breaks these helpers only when the tests run.
    /// </summary>
    static int Hunger(HydraController head) => Field<int>(head, "hunger");
    static Transform Target(HydraController head) => Field<Transform>(head, "Target");
    static GameObject Grabbed(HydraController head) => Field<GameObject>(head, "GrabedItem");

    /// <summary>
    /// Spawns a copy of the controller's Cupcake prefab exactly at the head's position, so the head
    /// meets a cupcake without any throw; the feeding tests use this to reach a chosen head
    /// directly.
    /// </summary>
    static void Feed(HydraController head) =>
        Object.Instantiate(Field<GameObject>(Controller, "Cupcake"), head.transform.position, Quaternion.identity);

    /// <summary>Runs frames until done; returns what they printed.</summary>
    static string RunUntil(System.Func<bool> done, int frames)
    {
        string printed = "";
        // The condition is checked before each frame, so if it already holds nothing runs and an
        // empty string comes back; when the frame budget runs out the loop just stops and callers
        // assert afterwards.
        for (int i = 0; i < frames && !done(); i++) printed += Run("wait 1");
        return printed;
    }

    [Fact]
    public void CutsceneEndStartsTheHydraPhase()
    {
        StartHydra();
        // Music, Sentence 7, an XRotMax of 15 and StartDisable false are what the end of the
        // cutscene leaves; the last test checks the reverse set once every head is fed.
        Assert.Equal("music160", Scenes.Music.clip.name);
        Assert.True(Scenes.Music.isPlaying);
        Assert.Equal(7, Sentence);
        Assert.Equal(15f, Field<float>(Camera.main.GetComponent<CameraFolowing>(), "XRotMax"));
        Assert.False(Field<bool>(Controller, "StartDisable"));
        Assert.All(Scenes.Heads, head => Assert.True(head.isOpenMouth()));
        // Every head starts open-mouthed at local y -1, compared to three decimals; a fed head is
        // later seen back at local y 0.
        Assert.All(Scenes.Heads, head => Assert.Equal(-1f, head.transform.localPosition.y, 3));
    }

    [Fact]
    public void NecksBendTheirHeadsToTheirTargetsAndTheBaseFollowsTheReach()
    {
        StartHydra();
        Run("wait 100");
        foreach (var head in Scenes.Heads)
        {
            var ik = Field<IKDP>(head, "ikdp");
            // After 100 frames each head's IK target must be StartEndPoint plus PositionToEat,
            // with the head within 2.5 units of that point and its Origin below y -2.
            var open = Field<Vector3>(head, "StartEndPoint") + Field<Vector3>(head, "PositionToEat");
            Assert.Equal(open, ik.GetTargetPosition());
            Assert.True(Vector3.Distance(head.transform.position, open) < 2.5f);
            Assert.True(Field<Transform>(head, "Origin").position.y < -2f);
        }

        // Head 1 is sent after AB placed at (14, -10); its Origin's y is sampled right after
        // GoToAB and must rise by more than 3 units within 200 frames.
        var far = Scenes.Heads[1];
        Place(14, -10);
        far.GoToAB();
        float lowest = Field<Transform>(far, "Origin").position.y;
        Run("wait 200");
        Assert.True(Field<Transform>(far, "Origin").position.y > lowest + 3f);
    }

    [Fact]
    public void TheManagerSendsIdleHeadsToFetchToOpenOrToChase()
    {
        StartHydra();
        Run("wait 330");
        var jobs = new HashSet<string>();
        // Jobs are collected across frames, target names plus "mouth" for any open mouth, so the
        // three kinds need not appear at the same time.
        RunUntil(() =>
        {
            foreach (var head in Scenes.Heads)
            {
                if (Target(head) != null) jobs.Add(Target(head).name);
                if (head.isOpenMouth()) jobs.Add("mouth");
            }
            // Either grabbable name counts as the fetch job, so the test does not depend on which
            // item the manager picks.
            return jobs.Contains("mouth") && jobs.Contains("Applebloom") && (jobs.Contains("Bowl") || jobs.Contains("CupcakePan"));
        }, 3600);
        Assert.Contains("mouth", jobs);
        Assert.Contains("Applebloom", jobs);
        Assert.True(jobs.Contains("Bowl") || jobs.Contains("CupcakePan"));
    }

    [Fact]
    public void AHeadGrabsWhatItReachesCarriesItToAWanderingPointAndDropsIt()
    {
        StartHydra();
        var head = Scenes.Heads[2];
        var pan = Field<List<Transform>>(Manager, "ObjectsToGrab")[1];
        // The item is handed to the oven with SetPan before head 2 is aimed at it, so the grab
        // happens while the oven holds it.
        Object.FindFirstObjectByType<OvenControll>().SetPan(pan.gameObject);
        head.SetTarget(pan, pan.name);
        // A grab prints "catch" and reparents the item to the head, whose next target is then an
        // object tagged WanderingPoint.
        Assert.Contains("catch", RunUntil(() => pan.parent == head.transform, 600));
        Assert.Equal("WanderingPoint", Target(head).tag);
        RunUntil(() => pan.parent == null, 600);
        Assert.Null(pan.parent);
        // The drop must happen within 4 units of one of the manager's WanderingPosition points and
        // leave the item non-kinematic.
        Assert.Contains(Field<List<Transform>>(Manager, "WanderingPosition"), point => Vector3.Distance(point.position, head.transform.position) < 4f);
        Assert.False(pan.GetComponent<Rigidbody>().isKinematic);
        // Taken from the oven before it was baked: no bake is left due.
        Assert.Empty(Errors(() => Run("wait 300")));
    }

    [Fact]
    public void AHeadTakesTheBowlFromHerHandsGivesUpAfter20SecondsOrOnAMiss()
    {
        StartHydra();
        // After StartHydra, Use(9, 8) leaves her holding an empty bowl and the plate; once head 3
        // takes the bowl from under ItemPoint, only the plate is left.
        Use(9, 8);
        Assert.Contains("holds bowl [] and plate of 8 cupcakes", Holds);
        var head = Scenes.Heads[3];
        var bowl = Scenes.ItemPoint.transform.GetChild(0);
        head.SetTarget(bowl, "Bowl");
        RunUntil(() => bowl.parent == head.transform, 600);
        Assert.Equal(head.transform, bowl.parent);
        Assert.Contains("holds plate of 8 cupcakes", Holds);

        var pan = Field<List<Transform>>(Manager, "ObjectsToGrab")[1];
        var near = Scenes.Heads[2];
        near.SetTarget(pan, pan.name);
        RunUntil(() => Grabbed(near) != null, 600);
        Assert.NotNull(Grabbed(near));
        // Teleporting the carried pan away counts as a miss: within 40 frames head 2 has cleared
        // both its grabbed item and its target.
        pan.position = new Vector3(9, 1, -10);
        Run("wait 40");
        Assert.Null(Grabbed(near));
        Assert.Null(Target(near));

        var far = Scenes.Heads[1];
        Place(14, -10);
        far.GoToAB();
        // Head 1 still targets AB after 1190 frames and has dropped the target 20 frames later,
        // bracketing the give-up time.
        Run("wait 1190");
        Assert.Equal(AB.transform, Target(far));
        Run("wait 20");
        Assert.Null(Target(far));
    }

    [Fact]
    public void ThrowingCupcakesTheBowlAndNotBeforeTheCutsceneEnds()
    {
        // This test reaches the cutscene with Bake and the table at (0, 8) rather than StartHydra,
        // so it can check that clicks during the cutscene and while paused throw nothing.
        EnterGame();
        Bake();
        Use(0, 8);
        Assert.Contains("plate of 8 cupcakes", Run("Mouse0 1"));
        Run("wait 480");
        Run("Escape 1");
        // While paused, Mouse0 and Space change nothing: the plate stays at 8 and no jump is
        // printed.
        string paused = Run("Mouse0 1", "Space 1");
        Assert.Contains("plate of 8 cupcakes", paused);
        Assert.DoesNotContain("jump", paused);
        Run("Escape 1");

        string first = Run("Mouse0 1");
        Assert.Contains("plate of 7 cupcakes", first);
        Assert.Contains("throw, kiai", first);
        // The throw sets the same face offset that the Active face shows in KitchenTests.
        Assert.Equal((0.303f, -0.282f), (Face.x, Face.y));
        var cupcake = Object.FindFirstObjectByType<CupcakeControll>();
        // LeftControl on the very next frame leaves 7 cupcakes, whereas LeftShift 20 frames later
        // throws the second.
        string again = Run("LeftControl 1");
        Assert.Contains("plate of 7 cupcakes", again);
        string shift = Run("wait 20", "LeftShift 1");
        Assert.Contains("plate of 6 cupcakes", shift);
        Assert.False(cupcake.GetComponent<MeshRenderer>().enabled);
        Assert.Contains("CupcakeBurst", first + again + shift);
        Run("wait 180");
        // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
        // that the first cupcake was destroyed within those 180 frames.
        Assert.True(cupcake == null);
        for (int i = 0; i < 6; i++) Run("wait 20", "Mouse0 1");
        Assert.False(Scenes.Plate.activeSelf);

        var bowl = Scenes.Bowl.transform;
        // The bowl must be unparented, low and at rest before she walks up to it; the two Use
        // calls must leave it back under ItemPoint.
        RunUntil(() => bowl.parent == null && bowl.position.y < 1.5f && bowl.GetComponent<Rigidbody>().velocity.magnitude < 0.01f, 1200);
        Use(bowl.position.x, bowl.position.z - 1.5f);
        Use(9, -8);
        Assert.Equal(Scenes.ItemPoint.transform, bowl.parent);
        // Throwing the bowl empties her hooves, prints BowlSpill, unparents it and launches it
        // faster than 10 units per second.
        string thrown = Run("wait 10", "Mouse0 1");
        Assert.Contains("holds nothing", thrown);
        Assert.Contains("BowlSpill", thrown);
        Assert.Null(bowl.parent);
        Assert.True(bowl.GetComponent<Rigidbody>().velocity.magnitude > 10f);
        Assert.False(Scenes.Views[0].activeSelf);
    }

    [Fact]
    public void FourCupcakesInTheOpenMouthSatisfyAHeadAndAClosedMouthRefuses()
    {
        StartHydra();
        var head = Scenes.Heads[2];
        // fed must contain "eat" exactly four times, counted as the Split pieces minus one.
        string fed = Run("Mouse0 1", "wait 25", "Mouse0 1", "wait 25", "Mouse0 1", "wait 25", "Mouse0 1", "wait 40");
        Assert.Equal(4, fed.Split("eat").Length - 1);
        Assert.Equal(0, Hunger(head));
        Assert.False(head.isOpenMouth());
        // At hunger 0 the head closes its mouth, leaves the manager's HydraHeads and moves the
        // face material's _Offset y to -0.34.
        Assert.DoesNotContain(head, Field<List<HydraController>>(Manager, "HydraHeads"));
        var face = Field<Material>(Field<Transform>(head, "Origin").GetComponent<HydraFaceControll>(), "FaceMaterial");
        Assert.Equal(-0.34f, face.GetVector("_Offset").y, 3);

        Run("wait 240");
        Assert.Equal(0f, head.transform.localPosition.y, 3);
        // First throws if no head is closed with hunger left after the 240 frames, so the test
        // needs at least one such head then.
        var closed = Scenes.Heads.First(h => !h.isOpenMouth() && Hunger(h) > 0);
        face = Field<Material>(Field<Transform>(closed, "Origin").GetComponent<HydraFaceControll>(), "FaceMaterial");
        Feed(closed);
        string refused = Run("wait 1");
        Assert.Contains("offense", refused);
        Assert.Contains("CupcakeBurst", refused);
        // A refused cupcake prints "offense", bursts, and leaves hunger unchanged at 4.
        Assert.Equal(4, Hunger(closed));
        Assert.Equal(-0.378f, face.GetVector("_Offset").x, 3);
    }

    [Fact]
    public void WhenEveryHeadIsFedTheHeadsSinkAndTheGameEndsInTheMenu()
    {
        StartHydra();
        for (int round = 0; round < 4; round++)
        {
            // Four rounds of one cupcake per head, 3 frames apart, bring every hunger to 0,
            // matching the four cupcakes one head needed above.
            foreach (var head in Scenes.Heads) Feed(head);
            Run("wait 3");
        }
        Assert.All(Scenes.Heads, head => Assert.Equal(0, Hunger(head)));
        Run("wait 1");
        Assert.False(Scenes.Music.isPlaying);
        Assert.Equal(8, Sentence);
        Assert.Equal(0f, Field<float>(Camera.main.GetComponent<CameraFolowing>(), "XRotMax"));
        Assert.Contains("plate of 8 cupcakes", Run("Mouse0 1"));
        // Head 0's Origin must sink more than 8 units over 290 frames; 10 frames later every head
        // is destroyed, and the scene is still Game mid-fade 330 frames on and Menu 60 after that.
        float depth = Field<Transform>(Scenes.Heads[0], "Origin").position.y;
        Run("wait 290");
        Assert.True(Field<Transform>(Scenes.Heads[0], "Origin").position.y < depth - 8f);
        Run("wait 10");
        Assert.All(Scenes.Heads, head => Assert.True(head == null));
        Run("wait 330");
        Assert.Equal("Game", Engine.SceneName);
        Assert.InRange(Scenes.Fade.fillAmount, 0.3f, 0.8f);
        Run("wait 60");
        Assert.Equal("Menu", Engine.SceneName);
    }
}
