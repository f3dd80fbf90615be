// The start: does the host's part that Unity does for the scripts. It builds the scenes in build
// order and turns typed commands into button presses, key presses, slider moves and triggers.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Registers the scenes, opens Main, then reads one command per input line until a script calls
    /// Application.Quit or the input ends. Each line is split on spaces with empty entries dropped,
    /// so repeated spaces are harmless and a blank line becomes an empty command that is reported
    /// as unknown.
    /// </summary>
    public static void Main()
    {
        RegisterScenes();
        SceneManager.LoadScene("Main");
        string line;
        // QuitAsked is checked before each read, so a quit asked for during one command ends the
        // loop as soon as that command returns.
        while (!Engine.QuitAsked && (line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the TargetInvocationException that MethodInfo.Invoke
                // wraps around a script's exception, so the script's own message is printed. Parse
                // failures, such as an unknown key name, land here too, and the loop goes on.
                Console.WriteLine("error: " + e.GetBaseException().Message);
            }
        }
    }

    /// <summary>
    /// Registration order is the build index: Main is 0, BikeSelection 1, LevelSelection 2, and
    /// level1 to level25 are 3 to 27. Registering again keeps these indices.
    /// </summary>
    public static void RegisterScenes()
    {
        Engine.Register("Main", BuildMain);
        // BikeSelection's own script is not part of these files.
        Engine.Register("BikeSelection", () => { });
        Engine.Register("LevelSelection", BuildLevelSelection);
        for (int i = 1; i <= 25; i++)
        {
            // All 25 levels share one builder, so they differ only in name and build index.
            Engine.Register("level" + i, BuildLevel);
        }
    }

    static void Command(string[] words)
    {
        // The second word names an active object. The lookups below are chained with ?., so an
        // unknown name leaves target, script, method and slider null, and the command falls
        // through to the unknown branch.
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        // Only the first MonoBehaviour on the object is searched. GetMethod with just a name finds
        // public methods only, and it throws AmbiguousMatchException for an overloaded name, which
        // is then printed as an error.
        MonoBehaviour script = target?.GetComponent<MonoBehaviour>();
        MethodInfo method = words.Length > 2 ? script?.GetType().GetMethod(words[2]) : null;
        Scrollbar slider = target?.GetComponent<Scrollbar>();
        // This is the first active object carrying IncrementedIndex, which BuildLevel puts only on
        // the chosen bike.
        IncrementedIndex rider = UnityEngine.Object.FindObjectOfType<IncrementedIndex>();
        string command = words.Length > 0 ? words[0] : "";
        if (command == "click" && method != null)
        {
            // An optional fourth word becomes a single int argument. For example, "click
            // LevelSelection SelectLevel 1" calls SelectLevel(1). Without it, the method is called
            // with no arguments.
            object[] args = words.Length > 3 ? new object[] { int.Parse(words[3]) } : null;
            // Going through Engine.Press means a scene load that the button asks for waits until
            // the call has returned.
            Engine.Press(() => method.Invoke(script, args));
        }
        else if (command == "key" && words.Length > 1)
        {
            // The key counts as held for one frame only, so a frame runs at once and Update can
            // see it.
            Engine.Hold(Enum.Parse<KeyCode>(words[1]));
            Engine.Frame();
        }
        else if (command == "slide" && slider != null && words.Length > 2)
        {
            // No frame runs here, so scripts only react to the new value at the next frame, for
            // example after a "wait".
            slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
        }
        else if (command == "enter" && target != null && rider != null)
        {
            // Engine.Ride does nothing when the target has no enabled collider, so entering a
            // plain object is silently ignored.
            Engine.Ride(rider.gameObject, target);
        }
        else if (command == "wait" && words.Length > 1)
        {
            // Seconds become frames of Engine.Step. For example, "wait 1.5" runs 75 frames of 0.02
            // s.
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        }
        else if (command == "load" && words.Length > 1)
        {
            SceneManager.LoadScene(words[1]);
        }
        else if (command == "show")
        {
            Show();
        }
        else
        {
            Console.WriteLine("unknown command or object: " + string.Join(" ", words));
        }
    }

    static void Show()
    {
        Console.WriteLine("scene " + Application.loadedLevelName);
        foreach (GameObject go in Engine.Scene)
        {
            if (go.activeSelf)
            {
                Renderer renderer = go.GetComponent<Renderer>();
                Vector3 position = go.GetComponent<Transform>().position;
                Text text = go.GetComponent<Text>();
                // "visible" needs an enabled Renderer, so here it shows only the checkpoints. A
                // position is printed only for objects with a Rigidbody, which here are the two
                // bikes.
                Console.WriteLine("object " + go.name
                    + (renderer != null && renderer.enabled ? " visible" : "")
                    + (go.GetComponent<Rigidbody>() != null ? $" at ({position.x}, {position.y}, {position.z})" : "")
                    + (text != null ? " text " + text.text : ""));
            }
        }
        foreach (var banner in admob.Admob.Instance().banners)
        {
            Console.WriteLine("banner " + banner.Key + " " + banner.Value);
        }
        foreach (var pref in Engine.Prefs)
        {
            Console.WriteLine("pref " + pref.Key + " " + pref.Value);
        }
    }

    /// <summary>
    /// The GameObject constructor adds the object to Engine.Scene, so builders must run inside
    /// Engine.Load after the scene is cleared. Objects made inactive are skipped by Find,
    /// FindObjectOfType and Show.
    /// </summary>
    static GameObject Make(string name, bool active = true, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// A new BoxCollider starts enabled, so Engine.Ride accepts the trigger right away. The tag is
    /// what tells the trigger's kind apart.
    /// </summary>
    static GameObject Trigger(string name, string tag, Vector3 position)
    {
        GameObject go = Make(name, true, tag);
        go.AddComponent<BoxCollider>();
        go.GetComponent<Transform>().position = position;
        return go;
    }

    static void BuildMain()
    {
        MainMenu menu = Make("MainMenu").AddComponent<MainMenu>();
        menu.noAds = Make("NoAds");
        menu.settings_Panel = Make("SettingsPanel", false);
        menu.mainMenuPanel = Make("MainMenuPanel");
        menu.loading_Screen = Make("LoadingScreen", false);
        menu.quit_Panel = Make("QuitPanel", false);
        menu.tiltText = Make("TiltText");
        menu.buttonText = Make("ButtonText");
        menu.soundVAlue = Make("SoundSlider").AddComponent<Scrollbar>();
        // The volume slider starts full.
        menu.soundVAlue.value = 1;
    }

    static void BuildLevelSelection()
    {
        levelSelection selection = Make("LevelSelection").AddComponent<levelSelection>();
        selection.loading_Screen = Make("LoadingScreen", false);
    }

    static void BuildLevel()
    {
        GameObject controls = Make("Controls");
        GameManager manager = Make("GameManager").AddComponent<GameManager>();
        manager.pauseMenu = Make("PauseMenu", false);
        manager.levelFailMenu = Make("LevelFailMenu", false);
        manager.levelCompleteMenu = Make("LevelCompleteMenu", false);
        manager.instructionPanel = Make("InstructionPanel", false);
        manager.settingsPanel = Make("SettingsPanel", false);
        manager.objsToFalse = new[] { controls, Make("PauseButton") };
        manager.timerText = Make("TimerText").AddComponent<Text>();
        // The level timer starts at 1:30.
        manager.minutes = 1;
        manager.seconds = 30;

        GameObject rigidBike = Make("rigid_bike");
        GameObject fullSuspBike = Make("rigid_bike_fullSusp");
        rigidBike.AddComponent<Rigidbody>();
        fullSuspBike.AddComponent<Rigidbody>();
        // A Player pref of 1 picks rigid_bike. Any other value, including the 0 given for an unset
        // key, picks rigid_bike_fullSusp. Both bikes get a Rigidbody, but only the picked one gets
        // the scripts below.
        GameObject player = PlayerPrefs.GetInt("Player") == 1 ? rigidBike : fullSuspBike;
        player.AddComponent<IncrementedIndex>().playerpos = Make("StartPoint").GetComponent<Transform>();
        completions completion = player.AddComponent<completions>();
        completion.checkSound = Make("CheckSound").AddComponent<AudioSource>();
        completion.flares = Make("Flares");
        completion.mainCam = Make("MainCamera");
        completion.finishCamera = Make("FinishCamera");
        completion.buttonsFalse = new[] { controls };

        CheckPointList checkpoints = Make("Checkpoints").AddComponent<CheckPointList>();
        checkpoints.CheckPoints = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The checkpoints sit at z 50, 100 and 150, all tagged CheckPoints. The parking slot
            // sits at z 200, and Ground lies below at y -10.
            checkpoints.CheckPoints[i] = Trigger("CheckPoint" + (i + 1), "CheckPoints", new Vector3(0, 0, 50 * (i + 1)));
            // The MeshRenderer lets Show and the tests see each checkpoint's enabled state.
            checkpoints.CheckPoints[i].AddComponent<MeshRenderer>();
        }
        checkpoints.parkingSlot = Trigger("ParkingSlot", "Success", new Vector3(0, 0, 200));
        Trigger("Ground", "FallObject", new Vector3(0, -10, 0));
    }
}
