/*
 * Checks how AB plays in the kitchen through the Game harness. Each test starts with EnterGame,
 * drives keys, Use and Place through Run, and asserts on the printed log, on At and Face, and on
 * components read straight off the scene. The tests cover walking and sliding, jumping, the camera
 * that follows her, hoof sounds, and the full cooking chain from bowl to plate. They also cover
 * hard landings and respawn, Pinkie's bubble and sentence order, and blinking.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class KitchenTests : Game
{
    /// <summary>
    /// Euler y lies in [0, 360), so a heading of zero is tested as below 1 or above 359.
    /// </summary>
    static float Yaw(Transform t) => t.rotation.eulerAngles.y;
    static Rigidbody Body => AB.GetComponent<Rigidbody>();

    [Fact]
    public void WalkingFollowsTheKeysTurnsAndSlidesOnceWhenStopping()
    {
        EnterGame();
        // W is held for 40 frames and then released for 60: exactly one "slide" is printed on
        // stopping, Stop is set, and x stays between 1.9 and 2.1.
        string walk = Run("W 40", "wait 60");
        Assert.True(At.z > -3f);
        Assert.InRange(At.x, 1.9f, 2.1f);
        Assert.True(Yaw(AB.transform) < 1f || Yaw(AB.transform) > 359f);
        Assert.Single(Regex.Matches(walk, "slide"));
        Assert.True(AB.GetComponent<Animator>().GetBool("Stop"));

        // D held for 30 frames turns her to yaw 90, with Speed above 1 while she moves toward +x.
        Run("D 30");
        Assert.InRange(Yaw(AB.transform), 89f, 91f);
        Assert.True(AB.GetComponent<Animator>().GetFloat("Speed") > 1f);
        Assert.True(At.x > 2.5f);

        // In the air she is pushed a quarter as hard.
        Place(2, -6);
        Run("D 10");
        float ground = Body.velocity.x;
        Place(2, -6, 8);
        Run("D 10");
        // The third Place argument lifts her to height 8; after the same 10 frames of D, her air
        // velocity x must lie between 0.1 and half the ground value.
        Assert.InRange(Body.velocity.x, 0.1f, ground / 2);
    }

    [Fact]
    public void JumpingOnlyFromTheGroundAndNotAgainWithin03Seconds()
    {
        EnterGame();
        // Of three Space presses, two on consecutive frames and one 5 frames later, only one jump
        // is printed; after 90 frames she rests near y 1.2, and RightShift also jumps.
        string jump = Run("Space 1", "Space 1", "wait 5", "Space 1");
        Assert.True(At.y > 1.8f);
        Assert.Single(Regex.Matches(jump, "jump"));
        Run("wait 90");
        Assert.InRange(At.y, 1.15f, 1.25f);
        Assert.Contains("jump", Run("RightShift 1"));
    }

    [Fact]
    public void CameraFollowsInYAndZTurnsWithinItsLimitsAndStopsPastZMinus52()
    {
        EnterGame();
        var camera = Camera.main.transform;
        Place(2, 6);
        Run("wait 150");
        // At (2, 6), after 150 frames the camera sits about 9 behind and 5.8 above her at x 0,
        // facing straight ahead with a 30 degree pitch; from x -6 it yaws to about 310.
        Assert.InRange(camera.position.z - At.z, -9.2f, -8.8f);
        Assert.InRange(camera.position.y - At.y, 5.6f, 6f);
        Assert.Equal(0f, camera.position.x, 3);
        Assert.True(Yaw(camera) < 1f || Yaw(camera) > 359f);
        Assert.Equal(30f, camera.rotation.eulerAngles.x, 0);

        Place(-6, 6);
        Run("wait 150");
        Assert.InRange(Yaw(camera), 309f, 311f);

        // At z -60 the camera's z no longer changes over 20 frames.
        Place(2, -60);
        float z = camera.position.z;
        Run("wait 20");
        Assert.Equal(z, camera.position.z);
    }

    [Fact]
    public void EachHoofClopsOncePerLandingAndStandingStillIsSilent()
    {
        EnterGame();
        Assert.DoesNotContain("clop", Run("wait 60"));
        // Standing still prints no clop; one jump and landing prints one clop per hoof, four in
        // all, each pitched between 1 and 1.2.
        Assert.Contains("begun: clop x4\n", Run("Space 1", "wait 90"));
        foreach (var hoof in AB.GetComponentsInChildren<HoofClop>())
            Assert.InRange(hoof.GetComponent<AudioSource>().pitch, 1f, 1.2f);
    }

    [Fact]
    public void CookingFromTheBowlToThePlate()
    {
        EnterGame();
        // Use(9, -8) does nothing with empty hooves, (4, -8) takes the bowl and sets Sentence 2,
        // and the oven at (4, 8) leaves a bowl in her hooves and stays idle.
        Assert.Contains("holds nothing", Use(9, -8));
        Assert.Contains("face UpEyes, holds bowl []", Use(4, -8));
        Assert.Equal(2, Sentence);
        string oven = Use(4, 8);
        Assert.Contains("holds bowl []", oven);
        Assert.Contains("oven: idle, empty", oven);
        string egg = Use(9, -8);
        Assert.Contains("holds bowl [egg]", egg);
        Assert.Contains("EggPackParticles, EggPack sound", egg);
        // These two Use calls and the one at (12, 0) add flour, sugar and butter after the egg;
        // the full bowl sets Sentence 3.
        Use(14, -8);
        Use(12, -5);
        Assert.Contains("holds bowl [egg, flour, sugar, butter]", Use(12, 0));
        Assert.Equal(3, Sentence);

        // The mixer at (12, 5) takes the bowl and works for 290 to 300 frames before idling; using
        // it again returns the bowl holding dough.
        string mixer = Use(12, 5);
        Assert.Contains("holds nothing", mixer);
        Assert.Contains("mixer: working, holds Bowl", mixer);
        Assert.Contains("mixer: working", Run("wait 290"));
        Assert.Contains("mixer: idle, holds Bowl", Run("wait 10"));
        Assert.Contains("holds bowl [dough]", Use(12, 5));
        Assert.Equal(4, Sentence);

        var bowl = Scenes.ItemPoint.transform.GetChild(0);
        // Taking the raw pan drops the bowl from ItemPoint; the oven bakes it in 300 frames, and
        // the table at (0, 8) swaps the baked pan for the plate, starts the cutscene and stops the
        // music.
        Assert.Contains("holds raw pan", Use(9, 8));
        Assert.Null(bowl.parent);
        Assert.Contains("oven: working, holds CupcakePan", Use(4, 8));
        Assert.Contains("oven: idle, holds CupcakePan", Run("wait 300"));
        Assert.Contains("face UpEyes, holds baked pan", Use(4, 8));
        Assert.Equal(5, Sentence);

        string table = Use(0, 8);
        Assert.Contains("holds plate of 8 cupcakes", table);
        Assert.Contains("TableConfetti, TableSparkles", table);
        Assert.Contains("Pinkie (Scary)", table);
        Assert.Contains("cutscene", table);
        Assert.Equal(6, Sentence);
        Assert.False(Scenes.Music.isPlaying);
    }

    [Fact]
    public void AHardLandingDropsEverythingAndSheStandsAgainAtTheHip2SecondsLater()
    {
        EnterGame();
        Use(4, -8);
        Place(2, -4, 30);
        string fall = "", down = "";
        // W is held frame by frame from height 30 until her body goes kinematic, which marks the
        // hard landing.
        for (int i = 0; i < 300 && !Body.isKinematic; i++) fall += Run("W 1");
        Assert.Contains("fall", fall);
        Assert.Empty(Errors(() => down = Run("wait 10")));
        Assert.Contains("down, face Dizzy, holds nothing", down);
        Assert.Equal(0, Sentence);
        // Once she is down, the hip collider and body take over, the camera shakes and Sentence
        // drops to 0; 120 frames later she stands with the normal face, and Sentence is back at 2.
        Assert.True(Scenes.Faces[1].activeSelf);
        Assert.True(Camera.main.GetComponent<CameraFolowing>().isShaking);
        var hip = AB.transform.Find("Hip");
        Assert.True(hip.GetComponent<Collider>().enabled);
        Assert.False(hip.GetComponent<Rigidbody>().isKinematic);
        Assert.Contains("down", Run("wait 90"));

        Run("wait 30");
        Assert.False(Body.isKinematic);
        Assert.Contains("face Normal", Holds);
        Assert.False(hip.GetComponent<Collider>().enabled);
        Assert.Equal(2, Sentence);
        Assert.False(Camera.main.GetComponent<CameraFolowing>().isShaking);
    }

    [Fact]
    public void FallingOffTheKitchenDropsHerBackInFromTheRespawnPoint()
    {
        EnterGame();
        Place(2, -20);
        // Polls every 10 frames, for up to 400, until she is back at z -4 above y 5.
        for (int i = 0; i < 40 && !(Mathf.Abs(At.z + 4) < 0.1f && At.y > 5f); i++) Run("wait 10");
        Assert.Equal(-4f, At.z, 1);
        Assert.True(At.y > 5f);
    }

    [Fact]
    public void PinkieTypesCompletesAdvancesClosesAndReopens()
    {
        EnterGame();
        Run("Mouse1 1", "wait 14");
        // After 14 frames only 2 to 5 characters are typed; right clicks first complete a line,
        // then advance, then close the bubble after the last. Mouse1 and Escape reopen it at the
        // first line.
        Assert.InRange(Scenes.PinkieText.text.Length, 2, 5);
        Run("Mouse1 1");
        Assert.Equal("возьми миску на столешнице", Scenes.PinkieText.text);
        Run("wait 5", "Mouse1 1", "Mouse1 1");
        Assert.Equal("если не достаёшь, то прыгай", Scenes.PinkieText.text);
        Run("wait 5", "Mouse1 1");
        Assert.False(Scenes.Bubble.activeSelf);
        Run("Mouse1 1", "Escape 1");
        Assert.True(Scenes.Bubble.activeSelf);
        Assert.Equal("Для начала", Scenes.PinkieText.text);
    }

    [Fact]
    public void PinkieSentencesOnlyMoveForwardAndTheInterruptReturns()
    {
        EnterGame();
        var speech = Object.FindFirstObjectByType<PinkieSpeech>();
        // SetSentence ignores lower numbers except 0, which interrupts: face 1 shows, 5 is
        // ignored, and after 60 frames the interrupt line is shown, 3 is restored and the bubble
        // closes.
        speech.SetSentence(3);
        speech.SetSentence(2);
        Assert.Equal(3, Sentence);
        speech.SetSentence(0);
        speech.SetSentence(5);
        Assert.Equal(0, Sentence);
        Assert.True(Scenes.Faces[1].activeSelf);
        Run("wait 60");
        Assert.Equal("Упси.....", Scenes.PinkieText.text);
        Assert.Equal(3, Sentence);
        Assert.False(Scenes.Bubble.activeSelf);
        Assert.True(Scenes.Faces[0].activeSelf);

        // A second interrupt 5 frames into the first still returns to 3.
        speech.SetSentence(0);
        Run("wait 5");
        speech.SetSentence(0);
        Run("wait 60");
        Assert.Equal(3, Sentence);
    }

    [Fact]
    public void FaceBlinksEvery28SecondsAndActiveFlashesBackToTheFaceBefore()
    {
        EnterGame();
        int blink = 0, starts = 0;
        // Counts frames whose face x falls between 0.3 and 0.31 with y 0, and the starts of such
        // runs: two blinks over 354 frames, 8 to 10 frames each.
        for (int i = 0; i < 354; i++)
        {
            bool was = Face.x > 0.3f && Face.x < 0.31f;
            Run("wait 1");
            bool now = Face.x > 0.3f && Face.x < 0.31f && Face.y == 0f;
            if (now) blink++;
            if (now && !was) starts++;
        }
        Assert.Equal(2, starts);
        Assert.InRange(blink, 16, 20);

        var face = AB.GetComponent<FaceControll>();
        face.SetFace(FaceControll.FaceState.UpEyes);
        // Active set right after UpEyes shows its own offset for 10 frames, then keeps y and
        // returns x to 0; Dizzy settles on (0.606, 0) within 200 frames.
        face.SetFace(FaceControll.FaceState.Active);
        Run("wait 10");
        Assert.Equal((0.303f, -0.282f), (Face.x, Face.y));
        Run("wait 10");
        Assert.Equal((0f, -0.282f), (Face.x, Face.y));

        face.SetFace(FaceControll.FaceState.Dizzy);
        Run("wait 200");
        Assert.Equal((0.606f, 0f), (Face.x, Face.y));
    }
}
