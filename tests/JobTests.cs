/*
 * Each test rebuilds the example's level through Engine.Load, then runs one 0.1 s frame so every
 * behaviour's Start has run before the test acts. Tests press buttons with Frame and let time pass
 * with Program.Wait, then check the static fields Level exposes. Time.time, Level.loads and the
 * quit count are static and never reset, so tests compare against values read beforehand or
 * against differences in time, not fixed clock values.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;
using static Level;
using static Program;

// Each test plays the example's level afresh through the stand-in's frames.
public class JobTests
{
    /// <summary>
    /// Counted by one handler added in the static constructor, so it keeps counting across every
    /// test instance.
    /// </summary>
    static int quits;

    static JobTests() => Application.quitting += () => quits++;

    public JobTests()
    {
        // Reset because the editor-skip test sets it, and the static value would carry into later
        // tests.
        Application.isEditor = false;
        Engine.buildScene = Build;
        Engine.Load(0);
        Frame();
    }

    static void Frame(params string[] pressed) => Engine.Frame(0.1f, pressed);

    static void StandAt(Transform pose) => player.SetPositionAndRotation(pose.position, pose.rotation);

    /// <summary>
    /// The one-second wait covers the flash and the fade to the next photo, which the photo-hunt
    /// test shows is over within a second.
    /// </summary>
    static void Match(int pose)
    {
        StandAt(poses[pose]);
        Frame("Photo");
        Wait(1);
    }

    static AudioSource Layer() => music.GetComponentsInChildren<AudioSource>()[0];

    [Fact]
    public void PhotoHunt_RightSpotFlashesAndFadesToTheNextPosesPhoto()
    {
        Assert.Equal(1, PhotoPose());
        StandAt(poses[0]);
        Frame("Photo");
        Frame();
        Assert.Equal("good", source.lastPlayed.name);
        Assert.True(flash.weight > 0 && photoMaterial.GetFloat("_Amount") > 0 && PhotoPose() == 1);
        Wait(1);
        Assert.True(flash.weight == 0 && PhotoPose() == 2);
    }

    [Fact]
    public void PhotoCheck_TooFarTooTurnedOrLockedIsBadAndShakes()
    {
        var pose = poses[0];
        // Build sets maxDist to 1, so 1.1 units to the side is too far; the 16 degree turn below
        // likewise exceeds maxAngleDist 15.
        player.SetPositionAndRotation(pose.position + new Vector3(1.1f, 0, 0), pose.rotation);
        Frame("Photo");
        Frame();
        Assert.Equal("bad", source.lastPlayed.name);
        Assert.True((photo.localPosition - photoStart).sqrMagnitude > 0);
        player.SetPositionAndRotation(pose.position, pose.rotation * Quaternion.Euler(0, 16, 0));
        Frame("Photo");
        Assert.Equal("bad", source.lastPlayed.name);
        StandAt(pose);
        Frame("Photo");
        // This second press comes on the very next frame, while the first good shot is still
        // playing out, and must be rated bad.
        Frame("Photo");
        Assert.Equal("bad", source.lastPlayed.name);
    }

    [Fact]
    public void PhotoZoom_TogglesBetweenTheZoomedAndTheStartPose()
    {
        Frame("PhotoZoom");
        Wait(5);
        Assert.True(Zoomed() && (photo.localPosition - photoZoom).sqrMagnitude < 1e-4f);
        Frame("PhotoZoom");
        Wait(5);
        Assert.True(!Zoomed() && (photo.localPosition - photoStart).sqrMagnitude < 1e-4f);
    }

    [Fact]
    public void Hint_ShowsAfterHintDelayWithoutACorrectShotAndHidesOnOne()
    {
        // With the constructor's frame, 9.5 s brings the clock to 9.6 s after load, under
        // HintDelay 10; 0.6 s more passes it.
        Wait(9.5f);
        Assert.False(hint.enabled);
        Wait(0.6f);
        Assert.True(hint.enabled);
        Match(0);
        Assert.False(hint.enabled);
    }

    [Fact]
    public void OnLastPhoto_TrueOnceTheLastPosesPhotoIsUp()
    {
        Match(0);
        Assert.False(checker.OnLastPhoto());
        Match(1);
        Assert.True(checker.OnLastPhoto() && PhotoPose() == 3);
    }

    [Fact]
    public void Ending_CrystallizesFadesTheMusicOutThenRollsTheCredits()
    {
        Match(0);
        Match(1);
        Match(2);
        Assert.Equal("crystallize", source.lastPlayed.name);
        // Runs until slowDegree reaches 0, checking each frame that the first layer never gets
        // louder, tracks slowDegree exactly and that crystal weight is 1 minus slowDegree.
        for (float last = 1; controller.slowDegree > 0; last = Layer().volume)
        {
            Frame();
            Assert.True(Layer().volume <= last && Layer().volume == controller.slowDegree);
            Assert.Equal(1 - controller.slowDegree, crystal.weight, 4);
        }
        Assert.Equal(1, crystal.weight);
        float creditsUp = 0, logoOn = 0;
        // The 1000 s limit stops the loop if the credits text never comes on.
        while (!creditsText.enabled && Time.time < 1000)
        {
            Frame();
            if (creditsUp == 0 && credits.color.a == 1) creditsUp = Time.time;
            if (logoOn == 0 && logo.enabled) logoOn = Time.time;
        }
        // The credits fade fully in, then the logo follows at least 0.9 s later, then the credits
        // text at least 1.9 s after the logo.
        Assert.True(creditsUp > 0 && logoOn - creditsUp > 0.9f && Time.time - logoOn > 1.9f);
        Assert.Equal(0, Layer().volume);
    }

    [Fact]
    public void EditorSkip_PShowsTheNextPhotoInTheEditorOnly()
    {
        // Outside the editor the P key must leave the first photo on show.
        Frame("P");
        Assert.Equal(1, PhotoPose());
        Application.isEditor = true;
        Frame("P");
        Assert.Equal(2, PhotoPose());
    }

    [Fact]
    public void Music_KeepsItsLayersUpWhileUpdateMusicIsSet()
    {
        Wait(5);
        Assert.True(Layer().volume > 0.9f);
        music.updateMusic = false;
        Layer().volume = 0.5f;
        Wait(1);
        Assert.Equal(0.5f, Layer().volume);
    }

    [Fact]
    public void ControlsHint_HidesForGoodOnTheFirstInputAfterTimeToHide()
    {
        Frame("Photo");
        Assert.True(controlsText.enabled);
        Wait(1);
        // Jump falls after the one-second timeToHide, so it hides the hint; the earlier Photo
        // press came too soon.
        Frame("Jump");
        Wait(1);
        Assert.False(controlsText.enabled || controlsHint.enabled);
    }

    // A press after the prompt lapsed only shows it again; a second within resetTime acts.
    static void ConfirmAfterLapse(string button, TextMeshProUGUI prompt, Func<int> acted)
    {
        // Wait(2) equals the prompts' resetTime of 2, so the third press finds the prompt lapsed
        // and only shows it again.
        int before = acted();
        Frame(button);
        Frame();
        Assert.True(prompt.enabled);
        Wait(2);
        Frame(button);
        Assert.False(prompt.enabled || acted() > before);
        Frame(button);
        Frame();
        Assert.Equal(before + 1, acted());
    }

    [Fact]
    public void Quit_SecondPressWithinResetTimeQuitsAndThePromptLapsesAfterIt() => ConfirmAfterLapse("Quit", quitText, () => quits);

    [Fact]
    public void Restart_SecondPressWithinResetTimeReloadsAndThePromptLapsesAfterIt()
    {
        Match(0);
        ConfirmAfterLapse("Restart", restartText, () => loads);
        // The reload must bring back the first pose's photo even though one pose was already
        // matched.
        Assert.Equal(1, PhotoPose());
    }

    [Theory]
    [InlineData("R")]
    [InlineData("JoystickButton7")]
    public void QuickRestart_ReloadsTheActiveScene(string key)
    {
        int before = loads;
        Frame(key);
        Assert.Equal(before + 1, loads);
    }

    [Fact]
    public void Float_BobsBySineOfTheSharedTime()
    {
        Wait(0.7f);
        // Float reads the shared Time.time, so the expected height uses the clock as it stands
        // rather than time since load.
        Assert.Equal(1 + MathF.Sin(Time.time * 2) * 0.5f, floater.position.y, 4);
    }

    [Fact]
    public void Spin_TurnsRotateVecTimesTheSecondsRun()
    {
        var start = spinner.rotation;
        Wait(0.5f);
        // rotateVec turns 90 degrees a second about y, so 0.5 s gives 45 degrees.
        Assert.True(Quaternion.Angle(spinner.rotation, start * Quaternion.Euler(0, 45, 0)) < 0.1f);
    }

    [Fact]
    public void Pulse_ScalesByTheCurveCycleAfterCycle()
    {
        Wait(0.9f);
        // 1 + 1/3 is one plus the curve value 1/3, which its linear rising key pair gives one
        // third of the way into a cycle.
        Assert.Equal(1 + 1 / 3f, pulser.localScale.x, 3);
    }

    [Fact]
    public void TurnTowards_FacesTheTarget()
    {
        player.position = new Vector3(3, 0, 6);
        Frame();
        // The turner stands at (0, 0, 10), so the player at (3, 0, 6) lies along (3, 0, -4),
        // length 5, giving the forward (0.6, 0, -0.8).
        Assert.True((turner.rotation * Vector3.forward - new Vector3(0.6f, 0, -0.8f)).sqrMagnitude < 1e-6f);
    }
}
