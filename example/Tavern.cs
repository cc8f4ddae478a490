// Does the host's part that Unity plays for the scripts: builds the tavern scene and its prefabs from
// the project's own classes (art is blank placeholders) and runs its frames on keys typed on standard
// input: `space`, `ctrl`, `left`, `right`, each in a frame of its own, and `wait S` for S seconds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GGJ19.Home.Customer;
using GGJ19.Home.Management;
using GGJ19.Home.Waiter;
using UnityEngine;
using UnityEngine.UI;

public class Tavern {
    /// <summary>
    /// Every frame advances Time by this step, so 30 frames make one second; Wait turns seconds
    /// into a count of these frames.
    /// </summary>
    public const float Frame = 1f / 30f;
    public TavernManager Manager;
    public Text TimeText;
    public Text ScoreText;
    public CanvasGroup FinalPanel;
    public Text FinalScore;
    public Transform Camera;
    public Light Light;
    public Transform Sign;

    public WaiterBehaviour Waiter {
        get { return Manager.WaiterReference; }
    }

    /// <summary>
    /// Maps the words typed on standard input to keys; "ctrl" gives only LeftControl, and a word
    /// missing from this table is reported on standard error and skipped.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
        { "space", KeyCode.Space }, { "ctrl", KeyCode.LeftControl }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }
    };

    static void Main() {
        Tavern tavern = Load();
        string line;
        while ((line = Console.ReadLine()) != null) {
            // RemoveEmptyEntries makes extra spaces harmless; one line may hold several words,
            // each handled left to right, and the screen is printed once, after the whole line.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++) {
                // "wait" takes the next word as its seconds, read with the invariant culture so a
                // dot is always the decimal sign; a "wait" with no word after it falls to the
                // unknown-word branch, and a next word that is not a number makes float.Parse
                // throw.
                if (words[i] == "wait" && i + 1 < words.Length) {
                    tavern.Wait(float.Parse(words[++i], CultureInfo.InvariantCulture));
                } else if (keys.ContainsKey(words[i])) {
                    tavern.Press(keys[words[i]]);
                } else {
                    Console.Error.WriteLine("unknown word: " + words[i]);
                }
            }
            // Printed after every line read, even an empty one, so each input line gives exactly
            // one screen.
            Console.WriteLine(tavern.Screen());
        }
    }

    /// <summary>Builds the scene, loads it and runs its first frame.</summary>
    public static Tavern Load() {
        var tavern = new Tavern();
        // One dish object per Nationality, in the enum's order; the same list goes to the waiter's
        // Food and the manager's Dishes, and the tests expect the tray to start with Germany and
        // cycle through Greece, Pakistan and Sweden.
        List<GameObject> dishes = Enum.GetValues<Nationality>().Select(n => new GameObject(n.ToString())).ToList();

        // The waiter is never passed to Engine.Load, so it is not live and the engine calls none
        // of its methods; it only serves as the manager's WaiterPrefab.
        var waiter = new GameObject("waiter");
        SnapMovement movement = waiter.AddComponent<SnapMovement>();
        movement.Loop = true;
        // Four stops at x = 2 with z = 0 to 3, beside the seats; Loop is on, and the tests expect
        // stepping left from the first stop to land on the last.
        movement.Positions = Row(2f, 0f, 1f, 4);
        WaiterBehaviour waiterBehaviour = waiter.AddComponent<WaiterBehaviour>();
        waiterBehaviour.SeatedCustomer = new List<CustomerBehaviour>();
        // The tray sits one unit above the waiter; Tray() reads the dish from its first child.
        waiterBehaviour.ServingTray = Child("tray", waiter, new Vector3(0f, 1f, 0f));
        waiterBehaviour.Food = dishes;
        // The clips are empty objects with names only; the tests read which name ends up in
        // soundzz.clip.
        waiterBehaviour.soundzz = waiter.AddComponent<AudioSource>();
        waiterBehaviour.germ = new AudioClip { name = "germ" };
        waiterBehaviour.greeki = new AudioClip { name = "greeki" };
        waiterBehaviour.paki = new AudioClip { name = "paki" };
        waiterBehaviour.sweedy = new AudioClip { name = "sweedy" };
        waiterBehaviour.failzz = new AudioClip { name = "failzz" };

        // hearts has a ParticleSystem while anger has no components; both are handed to every
        // guest prefab and are not loaded either.
        var hearts = new GameObject("hearts");
        hearts.AddComponent<ParticleSystem>();
        var anger = new GameObject("anger");

        var game = new GameObject("game");
        GameManager gameManager = game.AddComponent<GameManager>();
        tavern.Manager = game.AddComponent<TavernManager>();
        game.AddComponent<InputHandler>();
        TavernManager manager = tavern.Manager;
        manager.WaiterPrefab = waiter;
        manager.CustomerPrefabs = Enum.GetValues<Nationality>().Select(n => Guest(n, hearts, anger)).ToList();
        // Seats run along z at x = 0, the waiter's stops at x = 2, and the plates between them at
        // x = 1, half a unit up.
        manager.Seats = Row(0f, 0f, 1f, 4);
        // Eight queue slots, each 0.5 further along −x: slot 0 at (−2, 0, −1), slot 7 at (−5.5, 0,
        // −1).
        manager.Queue = Enumerable.Range(0, 8).Select(i => new Vector3(-2f - 0.5f * i, 0f, -1f)).ToList();
        manager.EntrancePoints = new List<Vector3> { new Vector3(-2f, 0f, -2f), new Vector3(-2f, 0f, -1f) };
        manager.ExitPoints = new List<Vector3> { new Vector3(-1f, 0f, 4f), new Vector3(-2f, 0f, 4f) };
        manager.ListOfPlates = Row(1f, 0.5f, 1f, 4).Select(p => Place("plate", p)).ToList();
        manager.Dishes = dishes;

        // The camera starts at this offset; the tests measure how the camera closes in on the
        // waiter's position plus this same offset.
        GameObject camera = Place("Main Camera", new Vector3(20f, 25.5f, 10f));
        camera.AddComponent<Camera>();
        gameManager.camMotion = camera.AddComponent<CameraMotion>();
        tavern.Camera = camera.transform;

        GameObject panel = Place("final panel", Vector3.zero);
        tavern.FinalPanel = gameManager.finalDisplay = panel.AddComponent<CanvasGroup>();
        // Starts hidden; Screen prints the final score only while alpha is above zero.
        tavern.FinalPanel.alpha = 0f;
        // Each Text is stored both in the script that writes it and in the Tavern, so the host
        // reads exactly what the scripts wrote.
        tavern.FinalScore = gameManager.finalScore = Child("final score", panel, Vector3.zero).AddComponent<Text>();
        tavern.TimeText = gameManager.timeText = Place("time", Vector3.zero).AddComponent<Text>();
        GameObject score = Place("score", Vector3.zero);
        UIManager ui = score.AddComponent<UIManager>();
        tavern.ScoreText = ui.text = score.AddComponent<Text>();
        ui.finalScore = tavern.FinalScore;

        Place("score manager", Vector3.zero).AddComponent<ScoreManager>();
        GameObject light = Place("light", new Vector3(0f, 5f, 0f));
        tavern.Light = light.AddComponent<Light>();
        light.AddComponent<LightControl>();
        GameObject sign = Place("sign", new Vector3(0f, 3f, -2f));
        sign.AddComponent<pulsate>();
        tavern.Sign = sign.transform;

        // Only these roots and their children go live; the waiter, the guest prefabs, hearts,
        // anger and the dishes stay out. Engine.Load drops any world loaded before, which gives
        // each call to Load a fresh scene.
        Engine.Load(new[] { game, camera, panel, tavern.TimeText.gameObject, score, light, sign }.Concat(manager.ListOfPlates).ToArray());
        // This first frame runs Start and then Update with no key released.
        Engine.Step(Frame);
        return tavern;
    }

    /// <summary>A guest prefab: the model child holds the animator, whose happy (2) and angry (3) clips end with AnimationDone.</summary>
    static GameObject Guest(Nationality nationality, GameObject hearts, GameObject anger) {
        var guest = new GameObject(nationality + " guest");
        CustomerBehaviour customer = guest.AddComponent<CustomerBehaviour>();
        customer.Nationality = nationality;
        customer.Heartzz = hearts;
        customer.Angerzz = anger;
        // Two units above the guest; an angered guest gets one child here, as a test checks.
        customer.AngrySpawner = Child("angry spawner", guest, new Vector3(0f, 2f, 0f));
        GameObject model = Child("model", guest, Vector3.zero);
        customer.animator = model.AddComponent<Animator>();
        customer.animator.ClipEndEvents[2] = "AnimationDone";
        customer.animator.ClipEndEvents[3] = "AnimationDone";
        // The animator stub calls the clip's end method only on the components of the model
        // object, not on the guest object that holds the customer; AnimEventForward is added
        // beside the animator with Parent set to that customer.
        model.AddComponent<AnimEventForward>().Parent = customer;
        customer.UpDown = model.AddComponent<updown>();
        return guest;
    }

    static List<Vector3> Row(float x, float y, float step, int count) {
        // Points along z from (x, y, 0): Row(2, 0, 1, 4) gives z = 0, 1, 2, 3.
        return Enumerable.Range(0, count).Select(i => new Vector3(x, y, step * i)).ToList();
    }

    static GameObject Place(string name, Vector3 position) {
        var o = new GameObject(name);
        o.transform.position = position;
        return o;
    }

    /// <summary>
    /// The object is placed at the world origin and attached first, because the parent setter keeps
    /// the world position; localPosition is written afterwards so the offset is taken relative to
    /// the parent.
    /// </summary>
    static GameObject Child(string name, GameObject parent, Vector3 localPosition) {
        GameObject child = Place(name, Vector3.zero);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// The key counts as released in this one frame only, so GetKeyUp sees each press exactly once.
    /// </summary>
    public void Press(KeyCode key) {
        Engine.Step(Frame, key);
    }

    public void Wait(float seconds) {
        // The frame count is rounded: 6.5 s gives 195 frames, 0.05 s gives Math.Round(1.5) = 2,
        // and anything under half a frame gives none.
        for (int i = 0; i < Math.Round(seconds / Frame); i++) {
            Engine.Step(Frame);
        }
    }

    /// <summary>The dish on the waiter's tray, or "empty".</summary>
    public string Tray() {
        Transform tray = Waiter.ServingTray.transform;
        // "(Clone)" is cut off so an instantiated dish reads as its Nationality name.
        return tray.childCount > 0 ? tray.GetChild(0).gameObject.name.Replace("(Clone)", "") : "empty";
    }

    /// <summary>What a player sees: the texts, the final panel, the waiter and its tray, the seats and the queue.</summary>
    public string Screen() {
        var screen = new StringBuilder();
        screen.AppendLine("time " + TimeText.text + "   score " + ScoreText.text);
        if (FinalPanel.alpha > 0f) {
            screen.AppendLine("FINAL SCORE " + FinalScore.text);
        }
        // Position counts from zero; the screen shows seats from 1.
        screen.AppendLine("waiter at seat " + (Waiter.Position + 1) + ", tray: " + Tray());
        for (int i = 0; i < Manager.Seats.Count; i++) {
            // SeatedCustomer may be shorter than Seats, and a missing entry shows as empty; the ==
            // here compares references, so a destroyed guest still in the list prints its
            // nationality.
            CustomerBehaviour guest = i < Waiter.SeatedCustomer.Count ? Waiter.SeatedCustomer[i] : null;
            screen.AppendLine("seat " + (i + 1) + ": " + (guest == null ? "empty" : guest.Nationality + " " + guest.Status));
        }
        screen.Append("queue: " + Manager.CustomerQueue.Count);
        return screen.ToString();
    }
}
