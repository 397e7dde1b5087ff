/*
 * Tests the start screen, where players join by pressing interact and a countdown runs only once
 * both have joined. Also tests the intro and outro story scenes, which type their text section by
 * section and then load a registered scene. Each test builds objects in Host.Build, drives them
 * with Press and Host.Run, and checks active flags, sprites and text. Scene loads are seen through
 * Host.RegisterScene callbacks. m_Start keeps the built start screen for the first two tests.
 */
using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartAndStoryTests : SceneTest
{
    StartScreenScript m_Start;

    /// <summary>
    /// Two player slots, each with an active sprite, an inactive sprite and a prompt object. The
    /// countdown lasts 3 seconds, the intro starts hidden and the character visuals start shown.
    /// </summary>
    void BuildStartScreen()
    {
        Host.Build(() =>
        {
            var screen = Host.Make("Screen");
            var slots = new PlayerStartMenuVisualization[2];
            for (int i = 0; i < 2; i++)
            {
                var slot = Host.Make("Slot" + i, screen.transform);
                slots[i] = Host.Add<PlayerStartMenuVisualization>(slot, ("characterSprite", slot.AddComponent<SpriteRenderer>()),
                    ("activeSprite", SpriteA), ("inactiveSprite", SpriteB), ("buttonObject", Host.Make("Prompt" + i, slot.transform)));
            }
            m_Start = Host.Add<StartScreenScript>(screen, ("players", slots), ("countDownAmount", 3f),
                ("countDownText", Label("Count")), ("introStory", Host.Make("Intro", active: false)), ("characterVisuals", Host.Make("Visuals")));
        });
    }

    [Fact]
    public void PlayersJoinThenTheCountdownShowsTheIntro()
    {
        BuildStartScreen();
        Press("InteractP1");
        // One joined player shows the active sprite and hides its prompt. With only one player in,
        // no countdown starts.
        Assert.True(m_Start.players[0].isActive);
        Assert.Same(SpriteA, m_Start.players[0].characterSprite.sprite);
        Assert.False(m_Start.players[0].buttonObject.activeSelf);
        Assert.False(m_Start.isCounting);

        Press("InteractP2");
        Host.Run(1.5f);
        // About 1.5 of the 3 countdown seconds remain at this point, and the text reads 2.
        Assert.Equal("2", m_Start.countDownText.text);
        Host.Run(1.5f);
        // Once the countdown ends, the character visuals are hidden and the intro story is shown.
        Assert.False(m_Start.characterVisuals.activeSelf);
        Assert.True(m_Start.introStory.activeSelf);
    }

    [Fact]
    public void APlayerLeavingResetsTheCountdown()
    {
        BuildStartScreen();
        Press("InteractP1");
        Press("InteractP2");
        Host.Run(1f);
        // Pressing interact again while joined makes player two leave.
        Press("InteractP2");
        Assert.False(m_Start.players[1].isActive);
        Assert.True(m_Start.players[1].buttonObject.activeSelf);
        Assert.False(m_Start.isCounting);
        // Leaving stops the countdown, restores the full 3 seconds and clears the text.
        Assert.Equal(3f, m_Start.countDownValue);
        Assert.Equal("", m_Start.countDownText.text);
    }

    [Fact]
    public void TheIntroRingsThenTypesEachSectionAndLoadsTheNextScene()
    {
        bool loaded = false;
        Host.RegisterScene("Next", () => loaded = true);
        IntroVisuals intro = null;
        Host.Build(() =>
        {
            var root = Host.Make("Intro");
            intro = root.AddComponent<IntroVisuals>();
            intro.phone = Host.Make("Phone", root.transform);
            intro.introPickupSprite = Host.Make("Pickup", root.transform, active: false);
            intro.motherVisuals = Host.Make("Mother", root.transform, active: false).AddComponent<SpriteRenderer>();
            intro.finishAButton = Host.Make("Finish", root.transform, active: false);
            intro.lettersPerSecond = 10;
            intro.timeBetween = 1;
            intro.sceneToLoad = "Next";
            intro.sections = new List<IntroSection>
            {
                new IntroSection { text = "Hello", motherImage = SpriteA, textBox = Label("One") },
                new IntroSection { text = "Bye", motherImage = SpriteB, textBox = Label("Two") },
            };
        });
        Host.Run(2f);
        // Before any input, the phone stays shown while the intro waits.
        Assert.True(intro.phone.activeSelf);

        // Pressing interact answers the phone: it hides, and the mother appears.
        Press("InteractP1");
        Assert.False(intro.phone.activeSelf);
        Assert.True(intro.motherVisuals.gameObject.activeSelf);
        Host.Run(0.2f);
        // At 10 letters per second, 0.2 s types two letters. The rest of "Hello" is filled with
        // spaces, so the box keeps its full five-character length.
        Assert.Equal("He   ", intro.sections[0].textBox.text);
        Host.Run(1.5f);
        Assert.Equal("Hello", intro.sections[0].textBox.text);
        // After "Hello" finishes and the one-second gap passes, the second section's sprite
        // replaces the first.
        Assert.Same(SpriteB, intro.motherVisuals.sprite);
        Host.Run(1.5f);
        Assert.Equal("Bye", intro.sections[1].textBox.text);
        // The finish button appears only after the last section, and pressing it loads "Next".
        Assert.True(intro.finishAButton.activeSelf);

        Press("InteractP1");
        Assert.True(loaded);
    }

    [Fact]
    public void TheHappyOutroWaitsForMotherThenTypesAndLoadsTheNextScene()
    {
        bool loaded = false;
        Host.RegisterScene("Start", () => loaded = true);
        OutroVisuals outro = null;
        Host.Build(() =>
        {
            var root = Host.Make("Outro");
            outro = root.AddComponent<OutroVisuals>();
            outro.outroBackSprite = Host.Make("Backdrop", root.transform, active: false);
            outro.motherVisuals = Host.Make("Mother", root.transform, active: false).AddComponent<SpriteRenderer>();
            outro.finishAButton = Host.Make("Finish", root.transform, active: false);
            outro.lettersPerSecond = 10;
            outro.sceneToLoad = "Start";
            outro.happySections.Add(new OutroSections { text = "Well done", motherImage = SpriteA, textBox = Label("Happy") });
            outro.angrySections.Add(new OutroSections { text = "What a mess", motherImage = SpriteB, textBox = Label("Angry") });
        });
        // Passing false selects the happy sections, as the typed happy text and the empty angry
        // text below show.
        outro.SetOutroScene(false);
        Host.Run(0.5f);
        Assert.False(outro.outroBackSprite.activeSelf);
        Host.Run(0.7f);
        // The backdrop is still hidden at 0.5 s and shown by 1.2 s, which is when the first happy
        // section's mother sprite appears.
        Assert.True(outro.outroBackSprite.activeSelf);
        Assert.Same(SpriteA, outro.motherVisuals.sprite);
        Host.Run(3.5f);
        Assert.Equal("Well done", outro.happySections[0].textBox.text);
        // Only the chosen branch is typed; the angry text box stays empty.
        Assert.Equal("", outro.angrySections[0].textBox.text);
        Assert.True(outro.finishAButton.activeSelf);

        Press("InteractP1");
        Assert.True(loaded);
    }
}
