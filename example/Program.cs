// The start: does the host's part. It builds in code the objects the scenes would hold, from the
// game's own classes with their fields set as the scene loader would, runs frames of 1/50 s, feeds
// the input stand-in from the lines it reads and prints what the screen would show.
// Input line: a duration in seconds, then name=value settings, e.g. "0.5 XP1=1 InteractP1=1".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EngineHost;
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

    static void BuildGame()
    {
        for (int p = 1; p <= 2; p++)
        {
            var player = Make("Player" + p, x: p * 2 - 3);
            player.AddComponent<Rigidbody>();
            var animator = player.AddComponent<Animator>();
            player.AddComponent<PlayerInput>().m_player = p;
            var character = Add<Character>(player, ("m_animator", animator));
            character.m_maxSpeed = 4;
            character.m_accelerationSpeed = 20;
        }

        var camera = Make("MainCamera", z: -10);
        camera.AddComponent<Camera>();
        Add<CameraFollow>(camera, ("m_xBounds", new Vector2(-6, 6)));
    }

    static void PrintScreen()
    {
        Console.WriteLine($"-- t={Time.time:F2}s");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine($"   {text.name}: \"{text.text}\"");
        foreach (var character in UnityEngine.Object.FindObjectsOfType<Character>())
            Console.WriteLine($"   {character.name} at {character.transform.position}");
        if (Camera.main != null)
            Console.WriteLine($"   camera x {Camera.main.transform.position.x:F2}");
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
