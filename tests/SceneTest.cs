using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in holds one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene, clock and input.</summary>
public abstract class SceneTest
{
    protected static readonly Sprite SpriteA = new Sprite(), SpriteB = new Sprite();

    protected SceneTest() => Host.Clear();

    protected static Text Label(string name, Transform parent = null, bool active = true)
        => Host.Make(name, parent, active: active).AddComponent<Text>();

    /// <summary>Holds the button down for the given time, then lets go for one frame.</summary>
    protected static void Press(string button, float seconds = Host.FrameLength)
    {
        Host.SetInput(button, 1);
        Host.Run(seconds);
        Host.SetInput(button, 0);
        Host.Frame(Host.FrameLength);
    }
}
