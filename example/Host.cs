// Example host: does the Unity player's part for the game's scripts, and no more. It builds the
// scenes in code (blank placeholder sprites, named so that the output shows which is on), reads one
// command a line on standard input, plays the frames, passes on touches and the Android activity's
// answers, and after each line prints one line of state read from the game's objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Seconds of game time in one frame. A wait plays the rounded number of such frames: "wait
    /// 1.5" gives 15 frames, "wait 0.2" gives 2, and "wait 0.04" rounds to 0 and plays none.
    /// </summary>
    public const float Step = 0.1f;
    /// <summary>
    /// The only names that load accepts; any other name makes the command unreadable and leaves the
    /// current scene in place.
    /// </summary>
    static readonly string[] Scenes = { "MainMenu", "SampleScene", "TEAM" };
    /// <summary>
    /// Each list holds three sprites named kind plus 1 to 3, such as eyeOpened1 to eyeOpened3, so
    /// the names in the output show which character's sprite is on. The same lists are handed to
    /// every scene loaded.
    /// </summary>
    readonly List<Sprite> eyeOpened = Sprites("eyeOpened"), eyeClosed = Sprites("eyeClosed");
    readonly List<Sprite> eyeHappy = Sprites("eyeHappy"), tail = Sprites("tail");
    /// <summary>
    /// Prefabs base1 to base3, tagged Spaces and given a SpaceType and a BoxCollider; every Load
    /// passes this same list to Global.Space.
    /// </summary>
    readonly List<GameObject> bases = new List<GameObject>();
    /// <summary>
    /// Made in the constructor like the bases, so it belongs to no scene; the tests look for its
    /// clone in the scene as psCollecting(Clone).
    /// </summary>
    readonly ParticleSystem psCollecting;
    public Global Global;
    /// <summary>
    /// Set by Load as it builds a scene; after a later Load they may still point at objects of the
    /// scene before, which are no longer in the active one.
    /// </summary>
    public GameObject Player, Head, Image1, Image2, Su, Menu;

    // The prefabs are made before any scene loads, so they stay out of the scenes, as assets do.
    public Host()
    {
        for (int c = 1; c <= 3; c++)
        {
            GameObject prefab = new GameObject("base" + c) { tag = "Spaces" };
            prefab.AddComponent<SpaceType>();
            prefab.AddComponent<BoxCollider>();
            bases.Add(prefab);
        }
        psCollecting = new GameObject("psCollecting").AddComponent<ParticleSystem>();
    }

    static List<Sprite> Sprites(string kind) => Enumerable.Range(1, 3).Select(c => new Sprite { name = kind + c }).ToList();

    public static void Main()
    {
        // Invariant culture makes float.Parse read "0.5" and the 0.00 formats in State write a dot
        // on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host host = new Host();
        string line;
        // Reads until standard input ends, when ReadLine gives null.
        while ((line = Console.ReadLine()) != null)
        {
            // Echoing each line first keeps each command next to its output, which may include
            // lines the game or the activity prints while it runs.
            Console.WriteLine("> " + line);
            host.Run(line);
        }
    }

    public void Run(string line)
    {
        try
        {
            // Each line gives exactly one result line: the state when the command was understood,
            // or "can't read" when Command returned false. Exceptions thrown inside game methods
            // are caught and printed by Engine.Call, so "skipped" covers failures of the host's
            // own steps, such as a bad number or a missing AI.
            Console.WriteLine(Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) ? State() : "can't read: " + line);
        }
        catch (Exception e)
        {
            Console.WriteLine("skipped: " + line + " (" + e.Message + ")");
        }
    }

    bool Command(string[] words)
    {
        // The key pairs the verb with the word count, so "wait 0.5" becomes "wait 2"; a known verb
        // with too many or too few words, like an empty line, matches nothing and falls through to
        // false.
        switch (words.Length == 0 ? "" : words[0] + " " + words.Length)
        {
            case "set 3":
                PlayerPrefs.SetInt(words[1], int.Parse(words[2]));
                return true;
            case "load 2":
                return Scenes.Contains(words[1]) && Load(words[1]);
            case "tail 1":
                Touch(NewTail(null, "looseTail"));
                return true;
            case "steal 2":
                // Single throws unless exactly one active object tagged Ai has that name, and the
                // line is then skipped.
                Transform ai = GameObject.FindGameObjectsWithTag("Ai").Single(o => o.name == words[1]).transform;
                // Takes the Ai root's last child tagged Tail; after BuildAi that is the second
                // tail, at child 2. Last throws when no tail is left.
                Touch(Enumerable.Range(0, ai.childCount).Select(ai.GetChild).Last(t => t.tag == "Tail").gameObject);
                return true;
            case "base 1":
                Touch(Base());
                return true;
            case "move 2":
                // Moves the head itself and plays one frame so the scripts see the change; "move
                // 0" still plays a frame.
                Head.transform.position.x += float.Parse(words[1]);
                Engine.Frame(Step);
                return true;
            case "wait 2":
                for (int i = 0; i < Math.Round(float.Parse(words[1]) / Step); i++)
                {
                    Engine.Frame(Step);
                }
                return true;
            case "send 2":
            case "send 3":
                bool received = false;
                // Every object of the active scene gets the message, each root before its
                // children; ToList fixes the list first, so objects the handlers add are not
                // visited in this round.
                foreach (GameObject o in SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => All(r.transform)).ToList())
                {
                    // The optional third word goes as a string, which Engine.Call converts to the
                    // method's parameter type, as "5" to an int or "true" to a bool.
                    received |= o.SendMessage(words[1], words.Length == 3 ? words[2] : null);
                }
                // False, and so "can't read", when no component anywhere defines the method.
                return received;
        }
        return false;
    }

    /// <summary>
    /// Depth first: the object, then each child's subtree in child order.
    /// </summary>
    static IEnumerable<GameObject> All(Transform t) =>
        Enumerable.Range(0, t.childCount).SelectMany(i => All(t.GetChild(i))).Prepend(t.gameObject);

    void Touch(GameObject other)
    {
        // Plays the head's trigger: each component on the Head that defines OnTriggerEnter gets
        // the other object's first Collider.
        Head.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
    }

    /// <summary>
    /// In TEAM the shared base is the controller's TeamBase; otherwise the base is taken as the
    /// player's child 1, after the Head at child 0, where the solo tests expect the spawned clone.
    /// </summary>
    GameObject Base() => Player.GetComponent<PlayerController>().TeamBase ?? Player.transform.GetChild(1).gameObject;

    bool Load(string scene)
    {
        // The active scene is replaced with an empty one, so all built below goes into the new
        // scene and the old objects drop out of every lookup.
        SceneManager.LoadScene(scene);
        // Tagged MainCamera so that Camera.main finds it.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        Global = camera.AddComponent<Global>();
        Global.EyeOpened = eyeOpened;
        Global.EyeClosed = eyeClosed;
        Global.EyeHappy = eyeHappy;
        Global.Tail = tail;
        Global.Space = bases;
        Global.LockText = new GameObject("LockText").AddComponent<Text>();
        Global.ScoreText = new GameObject("Score").AddComponent<Text>();
        Global.ScoreText.text = "0";
        // AddComponent runs Awake at once, so Service is attached only after Global's fields are
        // filled; anything its Awake reads from Global is already in place.
        camera.AddComponent<Service>();
        if (scene == "MainMenu")
        {
            Menu = new GameObject("Character");
            Menu.AddComponent<SpriteRenderer>();
            SpriteChanger changer = Menu.AddComponent<SpriteChanger>();
            changer.EyeOpened = eyeOpened;
            changer.EyeClosed = eyeClosed;
        }
        else
        {
            BuildPlayer();
            BuildAi("Rival");
            if (scene == "TEAM")
            {
                BuildAi("Friend");
            }
        }
        // A zero-length frame runs every new behaviour's Start and the coroutines due now without
        // moving the clock, before State reads the scene.
        Engine.Frame(0);
        return true;
    }

    /// <summary>
    /// The player's head is child 0 of Player and its face sprite child 0 of Head; State and the
    /// tests read them by those positions.
    /// </summary>
    void BuildPlayer()
    {
        Player = new GameObject("Player");
        PlayerController controller = Player.AddComponent<PlayerController>();
        controller.psBanking = Player.AddComponent<ParticleSystem>();
        Head = NewChild("Head", Player.transform);
        Head.AddComponent<BoxCollider>();
        Head.AddComponent<AudioSource>();
        GameObject face = NewChild("HeadSprite", Head.transform);
        face.AddComponent<SpriteRenderer>();
        face.AddComponent<HeadBehaviour>();
        controller.BodyParts.Add(Head.transform);
        Image1 = new GameObject("Image1");
        Image2 = new GameObject("Image2");
        // Image1 starts on and Image2 and the Su label off; like SizeUp they are roots, not
        // children of Player, so they do not count as tails.
        Image2.SetActive(false);
        Su = new GameObject("Su");
        Su.AddComponent<Text>();
        Su.SetActive(false);
        GameObject sizeUp = new GameObject("SizeUp");
        // Fully transparent at start: alpha 0.
        sizeUp.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        TailCollecting collecting = Head.AddComponent<TailCollecting>();
        collecting.Image1 = Image1;
        collecting.Image2 = Image2;
        collecting.SizeUp = sizeUp;
        collecting.Su = Su;
        collecting.psCollecting = psCollecting;
    }

    /// <summary>
    /// An AI root has its head at child 0 and two tails at children 1 and 2, listed in BodyParts in
    /// that order.
    /// </summary>
    void BuildAi(string name)
    {
        GameObject ai = new GameObject(name) { tag = "Ai" };
        AiControl control = ai.AddComponent<AiControl>();
        GameObject head = NewChild(name + "Head", ai.transform);
        head.AddComponent<TailCollectingAi>();
        NewChild(name + "HeadSprite", head.transform).AddComponent<SpriteRenderer>().sprite = new Sprite { name = name + "Eyes" };
        control.BodyParts.Add(head.transform);
        control.BodyParts.Add(NewTail(ai.transform, name + "Tail").transform);
        control.BodyParts.Add(NewTail(ai.transform, name + "Tail").transform);
    }

    /// <summary>
    /// The child goes last among its parent's children; a null parent leaves it a root.
    /// </summary>
    static GameObject NewChild(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        return child;
    }

    /// <summary>
    /// A tail gets tag Tail and a collider so Touch can pass it, and a grey sprite child whose name
    /// comes from the caller; the pickup test expects it to turn white with the character's tail
    /// sprite.
    /// </summary>
    static GameObject NewTail(Transform parent, string sprite)
    {
        GameObject tail = NewChild("Tail", parent);
        tail.tag = "Tail";
        tail.AddComponent<BoxCollider>();
        SpriteRenderer look = NewChild("TailSprite", tail.transform).AddComponent<SpriteRenderer>();
        look.sprite = new Sprite { name = sprite };
        look.color = new Color(0.5f, 0.5f, 0.5f, 1);
        return tail;
    }

    static string OnOff(GameObject o) => o.activeSelf ? "on" : "off";

    public string State()
    {
        string scene = SceneManager.GetActiveScene().name;
        if (scene == "MainMenu")
        {
            // CurrentChar defaults to 1 and each lock value to 0 when not saved.
            int c = PlayerPrefs.GetInt("CurrentChar", 1);
            return $"MainMenu: records {string.Join(" ", GlobalValue.TheRecordNumber)}, video {GlobalValue.VideoAppear}, "
                + $"comment {GlobalValue.CommentAppear}, char {c} lock {PlayerPrefs.GetInt("CurrentCharlock" + c)}, "
                + $"LockText {OnOff(Global.LockText.gameObject)}, eyes {Menu.GetComponent<SpriteRenderer>().sprite.name}";
        }
        // The scene before any load has an empty name, so commands given then report "no scene".
        if (scene == "")
        {
            return "no scene";
        }
        PlayerController controller = Player.GetComponent<PlayerController>();
        Transform face = Head.transform.GetChild(0);
        // Tails are the player's children less the Head and, outside TEAM, the base child: solo
        // with one tail gives 3 - 2 = 1.
        return $"{scene}: score {Global.ScoreText.text}, alliance {Global.Alliance}, saved {face.GetComponent<HeadBehaviour>().MyTailSaved}, "
            + $"tails {Player.transform.childCount - (controller.TeamBase == null ? 2 : 1)}, speed {controller.SpeedOfBigCube:0.00}, "
            + $"base {Base().transform.localScale.x:0.00}, head {face.GetComponent<SpriteRenderer>().sprite.name} facing "
            + $"{(face.localScale.x < 0 ? "left" : "right")}, Image1 {OnOff(Image1)}, Image2 {OnOff(Image2)}, "
            + $"label {(Su.activeSelf ? Su.GetComponent<Text>().text : "off")}";
    }
}
