/*
 * Builds a shared test level and supplies helpers that place physics bodies, interactables,
 * pickups, floating info and prefabs in it. BuildLevel makes a task list with no starting tasks
 * and player one, a 0.5-radius rigid body at the origin. The player gets a hold point, an animator
 * and a player-type interactable. The caller's setup then runs inside the same Host.Build, so it
 * can already use Tasks and Player. Reported reads back, in collection order, the interaction
 * types the task list has gathered.
 */
using System;
using System.Linq;
using EngineHost;
using Interactions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A level with a task list (which every interaction reports to) and player one at the origin, facing +z.</summary>
public abstract class LevelTest : SceneTest
{
    protected TaskListManager Tasks;
    protected PlayerInteractionController Player;

    /// <summary>
    /// The caller's build delegate runs last, after Tasks and Player are assigned, so anything it
    /// creates can refer to them.
    /// </summary>
    protected void BuildLevel(Action build) => Host.Build(() =>
    {
        Tasks = Host.Make("Tasks").AddComponent<TaskListManager>();
        // With a starting task amount of zero, the notes that appear come only from the tests' own
        // actions.
        Tasks.startingTaskAmount = 0;
        var player = Body("Player", 0, 0, 0.5f);
        player.AddComponent<PlayerInput>().m_player = 1;
        // Private fields are set by name through Host.Add. The hold point sits 0.8 along +z, in
        // front of the player. The player's own interactable has interactOnCollision off.
        Player = Host.Add<PlayerInteractionController>(player, ("m_PickupHoldLocator", Host.Make("Hold", player.transform, z: 0.8f).transform),
            ("m_Animator", player.AddComponent<Animator>()), ("m_DummyPlayerInteractable", Interactable(player, EInteractableType.Player, false)));
        build();
    });

    protected EInteractionType[] Reported => Tasks.allInteractions.Select(i => i.Interaction).ToArray();

    /// <summary>
    /// Adds a named layer and a Rigidbody to a Fixture so it can move. The default radius here is
    /// 0.3, against 0.5 for a plain fixture.
    /// </summary>
    protected static GameObject Body(string name, float x, float z, float radius = 0.3f, string layer = "Default")
    {
        var body = Fixture(name, x, z, radius);
        body.layer = LayerMask.NameToLayer(layer);
        body.AddComponent<Rigidbody>();
        return body;
    }

    protected static GameObject Fixture(string name, float x, float z, float radius = 0.5f)
    {
        var fixture = Host.Make(name, x: x, z: z);
        fixture.AddComponent<SphereCollider>().radius = radius;
        return fixture;
    }

    /// <summary>
    /// interactOnCollision defaults to true. Only the player's own interactable turns it off in
    /// this class.
    /// </summary>
    protected static Interactable Interactable(GameObject gameObject, EInteractableType types, bool interactOnCollision = true)
        => Host.Add<Interactable>(gameObject, ("m_InteractionTypes", types), ("m_InteractOnCollision", interactOnCollision));

    protected static Pickupable Pickup(GameObject gameObject, EInteractableType types)
    {
        // The Interactable is added before the Pickupable, so it is already on the object when the
        // Pickupable arrives.
        Interactable(gameObject, types);
        return gameObject.AddComponent<Pickupable>();
    }

    protected static UIFloatingInfo Info(GameObject owner)
    {
        // The info object is a child of the owner, with child objects for the bar, prompt and
        // throw displays.
        var info = Host.Make("Info", owner.transform);
        return Host.Add<UIFloatingInfo>(info, ("m_fillImage", info.AddComponent<Image>()), ("m_barObject", Host.Make("Bar", info.transform)),
            ("m_interactObject", Host.Make("Prompt", info.transform)), ("m_pickupThrowObject", Host.Make("Throw", info.transform)));
    }

    protected static GameObject DebrisPrefab()
    {
        // A small 0.15-radius body on the Debris layer, turned into a prefab.
        var debris = Host.MakePrefab(Body("Debris", 0, 0, 0.15f, "Debris"));
        debris.AddComponent<Debris>();
        return debris;
    }

    protected static GameObject BallPrefab()
    {
        var ball = Host.MakePrefab(Body("Ball", 0, 0, 0.5f, "DebrisBall"));
        // The ball's own SphereCollider is handed to DebrisBall. The ball is then marked Solid and
        // made to break when thrown.
        Host.Add<DebrisBall>(ball, ("m_Collider", ball.GetComponent<SphereCollider>()));
        Interactable(ball, EInteractableType.Solid);
        ball.AddComponent<BreakableOnThrow>();
        return ball;
    }
}
