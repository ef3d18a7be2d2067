// A console host doing the engine's part. It builds the level in code, as the scene file
// would, then plays it from typed input, one line a frame of 0.1 s, and prints the state after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Holds the parts of the built level in static fields so the host and the tests can drive and read
/// them; every call to Build overwrites them, so a reference kept from an earlier load points at
/// destroyed objects.
/// </summary>
public static class Level
{
    public static readonly Vector3 photoStart = new Vector3(0, -0.3f, 0.5f), photoZoom = new Vector3(0, 0, 0.3f);
    /// <summary>
    /// Incremented on each build and never reset, so callers detect a reload by comparing against a
    /// value read earlier.
    /// </summary>
    public static int loads;
    public static Transform player, photo, floater, spinner, pulser, turner;
    public static Transform[] poses;
    public static PhotoChecker checker;
    public static FirstPersonController controller;
    public static Material photoMaterial;
    public static AudioSource source;
    public static MeshRenderer hint;
    public static PostProcessVolume flash, crystal;
    public static InterpolateMusic music;
    public static Image credits, controlsHint;
    public static TextMeshProUGUI logo, creditsText, controlsText, quitText, restartText;

    // Sets serialized fields as the scene file would: name, value, name, value...
    static T Set<T>(T target, params object[] fields)
    {
        // Fields come in name, value pairs: each name must be a non-public instance field declared
        // on T, or GetField gives null and SetValue throws, and the value must fit the field's
        // type.
        for (int k = 0; k < fields.Length; k += 2)
            typeof(T).GetField((string)fields[k], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fields[k + 1]);
        // Returning the target lets a call wrap AddComponent and still hand on the component, as
        // the Quit and Restart lines do.
        return target;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static Transform Place(string name, float x, float y, float z, float yaw = 0)
    {
        var t = new GameObject(name).transform;
        t.SetPositionAndRotation(new Vector3(x, y, z), Quaternion.Euler(0, yaw, 0));
        return t;
    }

    /// <summary>
    /// Texts start disabled because the scripts only switch them on when their moment comes.
    /// </summary>
    static TextMeshProUGUI Text(Transform parent, string name, bool enabled = false)
    {
        var text = Child(parent, name).AddComponent<TextMeshProUGUI>();
        text.enabled = enabled;
        return text;
    }

    /// <summary>
    /// Run by Engine.Load at start-up and on every reload, with a fresh set of GameObjects each
    /// time.
    /// </summary>
    public static void Build(int buildIndex)
    {
        loads++;
        player = Place("Player", 0, 0, 0);
        controller = player.gameObject.AddComponent<FirstPersonController>();
        // Pose2 faces yaw 90 and Pose3 yaw 225 from one unit up, giving shots that differ in both
        // place and facing.
        poses = new[] { Place("Pose1", 0, 0, 5), Place("Pose2", 4, 0, -3, 90), Place("Pose3", -6, 1, 2, 225) };
        photo = new GameObject("Photo").transform;
        // The photo starts rolled 10 degrees about z, which Zoomed uses to tell the start pose
        // from the zoomed one.
        photo.SetPositionAndRotation(photoStart, Quaternion.Euler(0, 0, 10));
        photoMaterial = new Material();
        flash = new GameObject("Flash").AddComponent<PostProcessVolume>();
        crystal = new GameObject("Crystal").AddComponent<PostProcessVolume>();
        music = new GameObject("Music").AddComponent<InterpolateMusic>();
        // Layers start silent so the music script can ease them up.
        foreach (var layer in new[] { "Layer1", "Layer2" })
            Child(music.transform, layer).AddComponent<AudioSource>().volume = 0;
        credits = new GameObject("Credits").AddComponent<Image>();
        // Credits start fully transparent, with alpha 0.
        credits.color = new Color(0, 0, 0, 0);
        logo = Text(credits.transform, "LogoText");
        creditsText = Text(credits.transform, "CreditsText");

        var camera = new GameObject("PhotoCamera");
        camera.AddComponent<Camera>();
        source = camera.AddComponent<AudioSource>();
        hint = Child(camera.transform, "Hint").AddComponent<MeshRenderer>();
        hint.enabled = false;
        checker = Set(camera.AddComponent<PhotoChecker>(), "checkObj", player, "maxDist", 1f, "maxAngleDist", 15f,
            "posList", poses, "playerCamera", player.gameObject.AddComponent<Camera>(), "photoMaterial", photoMaterial,
            "goodSound", new AudioClip { name = "good" }, "badSound", new AudioClip { name = "bad" },
            "crystallizeSound", new AudioClip { name = "crystallize" }, "cameraFlash", flash, "flashDuration", 0.5f,
            "photoFadeOutTime", 0.3f, "photoFadeInTime", 0.3f, "cameraResWidth", 64, "cameraResHeight", 48,
            "photoTransform", photo, "photoZoomInPos", photoZoom, "photoZoomRot", new Vector3(0, 0, 0),
            "HintDelay", 10f, "controller", controller, "crystalFX", crystal, "crystallizationTime", 4f,
            "creditsScreen", credits, "LogoText", logo, "CreditsText", creditsText, "musicController", music);

        controlsHint = new GameObject("ControlsHint").AddComponent<Image>();
        // Only the controls text starts enabled, as it shows from the first frame.
        controlsText = Text(controlsHint.transform, "ControlsText", true);
        Set(controlsHint.gameObject.AddComponent<HideOnInput>(), "timeToHide", 1f);
        // Text parents each prompt under its script's object; both prompts lapse after a resetTime
        // of 2 s.
        quitText = Text(Set(new GameObject("Quit").AddComponent<QuitText>(), "resetTime", 2f).transform, "QuitPrompt");
        restartText = Text(Set(new GameObject("Restart").AddComponent<RestartText>(), "resetTime", 2f).transform, "RestartPrompt");
        new GameObject("Restarter").AddComponent<Restarter>();
        floater = Set(Place("Float", 0, 1, 3).gameObject.AddComponent<Float>(), "amplitude", 0.5f, "frequency", 2f).transform;
        spinner = Set(Place("Spin", 2, 0, 3).gameObject.AddComponent<Spin>(), "rotateVec", new Vector3(0, 90, 0)).transform;
        pulser = Set(Place("Pulse", -2, 0, 3).gameObject.AddComponent<Pulse>(), "pulseTime", 0.75f,
            "pulseCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.5f), new Keyframe(1, 0))).transform;
        turner = Set(Place("TurnTowards", 0, 0, 10).gameObject.AddComponent<TurnTowardsObject>(), "target", player).transform;
    }

    // Which pose the photo on show was taken from, 1 to poses.Length; 0 for none.
    public static int PhotoPose()
    {
        var shot = photoMaterial.GetTexture("_MainTex");
        // FindIndex gives -1 when no pose lies within 0.001 of the shot, so that case also returns
        // 0; a shot from Pose2 at (4, 0, -3) gives index 1, so 2.
        return shot == null ? 0 : 1 + Array.FindIndex(poses, p => (p.position - shot.shot.position).sqrMagnitude < 1e-6f);
    }

    // The photo lies tilted 10 degrees, and straight when zoomed; a shake moves it but does not turn it.
    public static bool Zoomed() => Quaternion.Angle(photo.localRotation, Quaternion.identity) < 5;

    /// <summary>
    /// Joins every watched value into one line; sound shows "-" until a clip has played, and music
    /// lists the layer volumes separated by "/".
    /// </summary>
    public static string State() => string.Join(" ",
        $"t={Time.time:F1} photo={PhotoPose()} last={checker.OnLastPhoto()} sound={source.lastPlayed?.name ?? "-"}",
        $"flash={flash.weight:F2} crystal={crystal.weight:F2} photoAt={photo.localPosition} zoomed={Zoomed()} hint={hint.enabled}",
        $"slow={controller.slowDegree:F2} music={string.Join("/", music.GetComponentsInChildren<AudioSource>().Select(s => s.volume.ToString("F2")))}",
        $"credits={credits.color.a:F2} logo={logo.enabled} creditsText={creditsText.enabled} controls={controlsText.enabled}",
        $"quit={quitText.enabled} restart={restartText.enabled} loads={loads} float={floater.position.y:F2}",
        $"spin={spinner.rotation * Vector3.forward} turn={turner.rotation * Vector3.forward} pulse={pulser.localScale.x:F2}");
}

public static class Program
{
    static readonly string[] buttons = { "Photo", "PhotoZoom", "Jump", "Quit", "Restart" };

    /// <summary>
    /// Words are taken as button names or KeyCode names, matched by case, so "p" is unknown while
    /// "P" is a key.
    /// </summary>
    static bool Known(string word) => buttons.Contains(word) || Enum.IsDefined(typeof(KeyCode), word);

    /// <summary>
    /// Invariant culture keeps "0.5" parsing the same in every locale; text that is not a number
    /// throws.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Runs that many seconds of frames with nothing pressed.
    public static void Wait(float seconds)
    {
        // Rounds to whole frames, half to even: 0.25 s gives 2.5, rounded to 2 frames, so 0.2 s;
        // 0.05 s gives no frame at all.
        for (int n = (int)Math.Round(seconds * 10); n > 0; n--) Engine.Frame(0.1f);
    }

    public static void Main(string[] args)
    {
        // The word "editor" among the arguments turns on editor-only input such as the P skip.
        Application.isEditor = args.Contains("editor");
        bool quit = false;
        Application.quitting += () => quit = true;
        // buildScene has to be set before Load, which calls it.
        Engine.buildScene = Level.Build;
        Engine.Load(0);
        foreach (var p in Level.poses)
        {
            var facing = p.rotation * Vector3.forward;
            // Yaw comes from the facing vector as atan2(x, z) in degrees, shifted into 0 to 359;
            // Pose3 faces (-0.71, 0, -0.71), giving -135, printed as 225.
            Console.WriteLine($"{p.name}: at {p.position} yaw {(MathF.Atan2(facing.x, facing.z) * 180 / MathF.PI + 360) % 360:F0}");
        }
        string line;
        // Stops at end of input, or after the line on which quitting fired, once that line's state
        // is printed.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // A blank line yields no words and so runs one frame with nothing pressed.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only "wait" followed by exactly one more word waits; other uses fall through and
            // their words are reported as unknown.
            if (words.Length == 2 && words[0] == "wait")
                Wait(F(words[1]));
            else
            {
                // "at x y z yaw" places the player before the frame, and the words after it are
                // pressed in that same frame.
                if (words.Length >= 5 && words[0] == "at")
                {
                    Level.player.SetPositionAndRotation(new Vector3(F(words[1]), F(words[2]), F(words[3])), Quaternion.Euler(0, F(words[4]), 0));
                    words = words.Skip(5).ToArray();
                }
                foreach (var w in words.Where(w => !Known(w)))
                    Console.WriteLine($"unknown: {w}");
                // Unknown words are dropped but the frame still runs with the known ones.
                Engine.Frame(0.1f, words.Where(Known).ToArray());
            }
            Console.WriteLine(Level.State());
        }
        if (quit) Console.WriteLine("quit");
    }
}
