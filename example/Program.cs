// The start: does the host's part. It builds in code the objects the scenes would hold, from the
// game's own classes with their fields set as the scene loader would, runs frames of 1/50 s, feeds
// the input stand-in from the lines it reads and prints what the screen would show.
// Input line: a duration in seconds, then name=value settings, e.g. "0.5 XP1=1 InteractP1=1".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EngineHost;
using Interactions;
using static EngineHost.Host;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static readonly Sprite Placeholder = new Sprite { name = "placeholder" };

    static Text Label(string name, Transform parent, string text = "", bool active = true)
        => Add<Text>(Make(name, parent, active: active), ("text", text));

    static void BuildStart()
    {
        var screen = Make("StartScreen");
        var characterVisuals = Make("CharacterVisuals", screen.transform);
        var slots = new PlayerStartMenuVisualization[2];
        for (int i = 0; i < slots.Length; i++)
        {
            var slot = Make("Slot" + (i + 1), characterVisuals.transform);
            var prompt = Label("JoinPrompt" + (i + 1), slot.transform, "P" + (i + 1) + ": press interact to join").gameObject;
            slots[i] = Add<PlayerStartMenuVisualization>(slot, ("characterSprite", slot.AddComponent<SpriteRenderer>()),
                ("activeSprite", Placeholder), ("inactiveSprite", Placeholder), ("buttonObject", prompt));
        }

        var intro = Make("IntroStory", screen.transform, active: false);
        var mother = Make("Mother", intro.transform, active: false).AddComponent<SpriteRenderer>();
        var introVisuals = intro.AddComponent<IntroVisuals>();
        introVisuals.phone = Label("Phone", intro.transform, "*ring ring* (P1: interact to answer)").gameObject;
        introVisuals.introPickupSprite = Make("PhonePickedUp", intro.transform, active: false);
        introVisuals.motherVisuals = mother;
        introVisuals.finishAButton = Label("FinishPrompt", intro.transform, "Press interact to start", false).gameObject;
        introVisuals.lettersPerSecond = 20;
        introVisuals.timeBetween = 1;
        introVisuals.sceneToLoad = "Game";
        introVisuals.sections = new List<IntroSection>
        {
            new IntroSection { text = "Kids! I'm on my way home.", motherImage = Placeholder, textBox = Label("Section1", intro.transform) },
            new IntroSection { text = "This house had better be clean!", motherImage = Placeholder, textBox = Label("Section2", intro.transform) },
        };

        var start = screen.AddComponent<StartScreenScript>();
        start.players = slots;
        start.countDownAmount = 3;
        start.countDownText = Label("CountDown", screen.transform);
        start.introStory = intro;
        start.characterVisuals = characterVisuals;
    }

    static readonly List<Transform> HoldLocators = new List<Transform>();
    static Transform DoorHinge;
    static HashSet<GameObject> ShownObjects = new HashSet<GameObject>();

    // A floating indicator whose prompts are Texts, so the screen print shows them.
    static UIFloatingInfo FloatingInfo(string name, Transform parent)
    {
        var info = Make(name + "Info", parent);
        var bar = Make(name + "Bar", info.transform);
        return Add<UIFloatingInfo>(info, ("m_barObject", bar), ("m_fillImage", Add<Image>(Make(name + "Fill", bar.transform))),
            ("m_interactObject", Label(name + "Prompt", info.transform, "[interact]").gameObject),
            ("m_pickupThrowObject", Label(name + "ThrowPrompt", info.transform, "[throw]").gameObject));
    }

    static GameObject Body(string name, float x, float z, float radius, int layer = 0)
    {
        var body = Make(name, x: x, z: z);
        body.layer = layer;
        body.AddComponent<Rigidbody>();
        Add<SphereCollider>(body, ("radius", radius));
        return body;
    }

    static GameObject Fixture(string name, float x, float z, float radius)
    {
        var fixture = Make(name, x: x, z: z);
        Add<SphereCollider>(fixture, ("radius", radius));
        return fixture;
    }

    static Interactable Interactable(GameObject gameObject, EInteractableType types, bool interactOnCollision = true)
        => Add<Interactable>(gameObject, ("m_InteractionTypes", types), ("m_InteractOnCollision", interactOnCollision));

    static Pickupable Pickupable(GameObject gameObject, EInteractableType types, UIFloatingInfo info = null)
    {
        Interactable(gameObject, types);
        return Add<Pickupable>(gameObject, ("m_FloatingInfo", info));
    }

    static void BuildGame()
    {
        HoldLocators.Clear();
        for (int p = 1; p <= 2; p++)
        {
            var player = Body("Player" + p, p * 2 - 3, 0, 0.5f);
            var animator = player.AddComponent<Animator>();
            player.AddComponent<PlayerInput>().m_player = p;
            var character = Add<Character>(player, ("m_animator", animator));
            character.m_maxSpeed = 4;
            character.m_accelerationSpeed = 20;
            var holdLocator = Make("HoldLocator", player.transform, z: 0.8f).transform;
            HoldLocators.Add(holdLocator);
            Add<PlayerInteractionController>(player, ("m_PickupHoldLocator", holdLocator), ("m_Animator", animator),
                ("m_DummyPlayerInteractable", Interactable(player, EInteractableType.Player, false)));
        }

        var camera = Make("MainCamera", z: -10);
        camera.AddComponent<Camera>();
        Add<CameraFollow>(camera, ("m_xBounds", new Vector2(-6, 6)));

        Fixture("WestWall", -10, 0, 2);
        Fixture("NorthWall", 0, 11, 2);

        var trash = Body("TrashBag", -4, 2, 0.3f);
        Pickupable(trash, EInteractableType.Solid | EInteractableType.Garbage, FloatingInfo("TrashBag", trash.transform));
        var bin = Fixture("Bin", -6, 5, 0.5f);
        Add<InteractionDisposeTrash>(bin, ("m_ObjectName", "Kitchen"), ("m_FloatingInfo", FloatingInfo("Bin", bin.transform)));

        var door = Fixture("Door", 0, 7, 0.5f);
        DoorHinge = Make("Hinge", door.transform).transform;
        Add<InteractionOpenDoor>(door, ("m_TargetTransform", DoorHinge), ("m_ObjectName", "Front door"), ("m_FloatingInfo", FloatingInfo("Door", door.transform)));

        Add<MopableLiquid>(Fixture("Puddle", 4, 3, 0.5f), ("m_InteractableProperties", EInteractableType.Liquid));
        var mop = Body("Mop", 3, -2, 0.3f);
        var mopInfo = FloatingInfo("Mop", mop.transform);
        Pickupable(mop, EInteractableType.Mop, mopInfo);
        Add<ToolMop>(mop, ("m_FloatingInfo", mopInfo));
        var bucket = Body("Bucket", 6, -2, 0.4f);
        var bucketInfo = FloatingInfo("Bucket", bucket.transform);
        Add<MopBucket>(bucket, ("m_FloatingInfo", bucketInfo));
        Add<InteractionFillBucket>(bucket, ("m_ObjectName", "Bucket"), ("m_FloatingInfo", bucketInfo));
        Pickupable(bucket, EInteractableType.Mop, bucketInfo);
        Add<InteractionEmptyBucket>(Fixture("Drain", 7, 3, 0.4f), ("m_ObjectName", "Bathroom"));

        var debris = MakePrefab(Body("Debris", 0, 0, 0.15f, LayerMask.NameToLayer("Debris")));
        debris.AddComponent<Debris>();
        Pickupable(debris, EInteractableType.Solid | EInteractableType.Garbage);
        var ball = MakePrefab(Body("DebrisBall", 0, 0, 0.5f, LayerMask.NameToLayer("DebrisBall")));
        Add<DebrisBall>(ball, ("m_Collider", ball.GetComponent<SphereCollider>()));
        Pickupable(ball, EInteractableType.Solid | EInteractableType.Garbage);
        ball.AddComponent<BreakableOnThrow>();
        var broom = Body("Broom", -2, -3, 0.3f);
        Pickupable(broom, EInteractableType.Solid);
        Add<ToolBroom>(broom, ("m_DebrisBallPrefab", ball));
        var vase = Body("Vase", -5, -2, 0.3f);
        Pickupable(vase, EInteractableType.Solid);
        vase.AddComponent<BreakableOnThrow>();
        Add<BreakableHandlerDebris>(vase, ("m_DebrisPrefabs", new[] { debris }), ("m_LaunchVelocity", 1f));

        BuildHud();
    }

    static void BuildHud()
    {
        var note = MakePrefab(Make("TaskNote"));
        note.AddComponent<RectTransform>();
        var task = note.AddComponent<TaskListObject>();
        task.taskText = Label("TaskText", note.transform);
        task.progressText = Label("TaskProgress", note.transform);
        task.loadBarFiller = Add<Image>(Make("TaskBar", note.transform));
        task.backgroundImage = Add<Image>(Make("Note", note.transform));
        task.stickyNoteList = new[] { Placeholder, new Sprite { name = "placeholder 2" } };

        var outro = MakePrefab(Make("Outro"));
        var outroVisuals = outro.AddComponent<OutroVisuals>();
        outroVisuals.outroBackSprite = Make("Backdrop", outro.transform, active: false);
        outroVisuals.motherVisuals = Make("Mother", outro.transform, active: false).AddComponent<SpriteRenderer>();
        outroVisuals.finishAButton = Label("FinishPrompt", outro.transform, "Press interact to play again", false).gameObject;
        outroVisuals.lettersPerSecond = 20;
        outroVisuals.sceneToLoad = "Start";
        outroVisuals.happySections.Add(new OutroSections { text = "Oh, how tidy! Well done.", motherImage = Placeholder, textBox = Label("HappyText", outro.transform) });
        outroVisuals.angrySections.Add(new OutroSections { text = "What a mess!", motherImage = Placeholder, textBox = Label("AngryText", outro.transform) });

        var hud = Make("HUD");
        hud.AddComponent<RectTransform>();
        var taskList = hud.AddComponent<TaskListManager>();
        taskList.TaskListObject = note;
        taskList.startingTaskAmount = 5;
        var timer = Make("Timer", hud.transform);
        var timerVisuals = timer.AddComponent<TimerVisuals>();
        timerVisuals.car = Make("Car", timer.transform).AddComponent<RectTransform>();
        timerVisuals.startPosition = Make("CarStart", timer.transform).AddComponent<RectTransform>();
        timerVisuals.endPosition = Make("CarEnd", timer.transform).AddComponent<RectTransform>();
        timerVisuals.endPosition.anchoredPosition = new Vector2(300, 0);
        timerVisuals.timeText = Label("TimeLeft", timer.transform);
        var timerManager = hud.AddComponent<TimerManager>();
        timerManager.GameDuration = 60;
        timerManager.timerVisuals = timerVisuals;
        timerManager.outroScene = outro;
    }

    static void PrintScreen()
    {
        Console.WriteLine($"-- t={Time.time:F2}s");
        var notes = UnityEngine.Object.FindObjectsOfType<TaskListObject>().OrderByDescending(n => n.GetComponent<RectTransform>().anchoredPosition.y).ToList();
        var noteParts = notes.SelectMany(n => new Component[] { n.taskText, n.progressText, n.loadBarFiller, n.backgroundImage }).ToHashSet();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !noteParts.Contains(t)))
            Console.WriteLine($"   {text.name}: \"{text.text}\"");
        foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => !noteParts.Contains(i)))
            Console.WriteLine($"   {image.name} {image.fillAmount:P0}");
        foreach (var note in notes)
            Console.WriteLine($"   note at y={note.GetComponent<RectTransform>().anchoredPosition.y:F0}: \"{note.taskText.text}\" {note.progressText.text} ({note.loadBarFiller.fillAmount:P0})");
        foreach (var timer in UnityEngine.Object.FindObjectsOfType<TimerVisuals>())
            Console.WriteLine($"   car at {timer.car.anchoredPosition.x:F0} of {timer.endPosition.anchoredPosition.x:F0}");
        foreach (var character in UnityEngine.Object.FindObjectsOfType<Character>())
        {
            var held = UnityEngine.Object.FindObjectsOfType<Pickupable>().FirstOrDefault(p => p.IsBeingHeld
                && (p.transform.position - HoldLocators[character.GetComponent<PlayerInput>().m_player - 1].position).magnitude < 0.01f);
            Console.WriteLine($"   {character.name} at {character.transform.position}" + (held != null ? " holding " + held.name : ""));
        }
        foreach (var ball in UnityEngine.Object.FindObjectsOfType<DebrisBall>())
            Console.WriteLine($"   {ball.name} at {ball.transform.position}");
        if (DoorHinge != null)
        {
            Vector3 facing = DoorHinge.localRotation * Vector3.forward;
            Console.WriteLine($"   door at {Math.Atan2(facing.x, facing.z) * 180 / Math.PI:F0} degrees");
        }
        if (Camera.main != null)
            Console.WriteLine($"   camera x {Camera.main.transform.position.x:F2}");

        var objects = UnityEngine.Object.FindObjectsOfType<Collider>().Select(c => c.gameObject).ToHashSet();
        foreach (var gone in ShownObjects.Where(o => !objects.Contains(o)))
            Console.WriteLine($"   - {gone.name}");
        foreach (var appeared in objects.Where(o => !ShownObjects.Contains(o)))
            Console.WriteLine($"   + {appeared.name} at {appeared.transform.position}");
        ShownObjects = objects;
    }

    static void Main()
    {
        Host.RegisterScene("Start", BuildStart);
        Host.RegisterScene("Game", BuildGame);
        Host.LoadScene("Start");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            foreach (var setting in words.Skip(1))
            {
                var pair = setting.Split('=');
                Host.SetInput(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
            }
            Host.Run(float.Parse(words[0], CultureInfo.InvariantCulture));
            PrintScreen();
        }
    }
}
