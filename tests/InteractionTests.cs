/*
 * Drives the player through Press, Host.Frame and Host.Run, then checks scene state, the reported
 * interaction types and the entries in Tasks.allInteractions. The tests cover picking up and
 * throwing, a door, trash disposal, mopping into a bucket and a drain, sweeping debris into balls,
 * and breaking thrown objects. The numbers given to Body and Fixture are x then z on the ground,
 * as the ball placed at (4, 0, 1) under the wall at 4, 3 shows.
 */
using System.Linq;
using EngineHost;
using Interactions;
using UnityEngine;
using Xunit;

public class InteractionTests : LevelTest
{
    /// <summary>
    /// A prompt counts as shown when any Transform named Prompt exists anywhere in the scene.
    /// </summary>
    static bool PromptShown => Object.FindObjectsOfType<Transform>().Any(t => t.name == "Prompt");

    [Fact]
    public void TheNearestPickupShowsItsPromptIsPickedUpThenThrownOrDropped()
    {
        Pickupable near = null, far = null;
        BuildLevel(() =>
        {
            far = Pickup(Body("Far", 1f, 1.5f), EInteractableType.Solid);
            near = Pickup(Body("Near", 0f, 1.2f), EInteractableType.Solid);
            Host.SetField(near, "m_FloatingInfo", Info(near.gameObject));
        });
        Host.Frame(Host.FrameLength);
        Assert.True(PromptShown);

        Press("InteractP1");
        Assert.True(near.IsBeingHeld && Player.IsHoldingObject);
        Assert.False(far.IsBeingHeld);
        // A carried object sits at z 0.8 with its collider off, so it touches nothing while held.
        Assert.Equal(0.8f, near.transform.position.z, 4);
        Assert.False(near.GetComponent<Collider>().enabled);
        Assert.Equal(new[] { EInteractionType.Pickup }, Reported);

        // Holding Throw for 1.2 s gives a forward speed of 4 to 5.5. Compare the press without
        // hold time below, which leaves no velocity.
        Press("ThrowP1", 1.2f);
        Assert.False(near.IsBeingHeld || Player.IsHoldingObject);
        Assert.True(near.GetComponent<Collider>().enabled);
        float speed = near.GetComponent<Rigidbody>().velocity.z;
        Assert.InRange(speed, 4f, 5.5f);

        // After 1 s the thrown object has slid away, so the next press finds far.
        Host.Run(1f);
        Press("InteractP1");
        Assert.True(far.IsBeingHeld);
        // A press with no hold time drops the object where it was carried: it has no velocity and
        // stays at z 0.8.
        Press("ThrowP1");
        Assert.False(far.IsBeingHeld);
        Assert.Equal(Vector3.zero, far.GetComponent<Rigidbody>().velocity);
        Assert.Equal(0.8f, far.transform.position.z, 4);
    }

    [Fact]
    public void TheDoorOpensRefusesWhileMovingAndCloses()
    {
        Transform hinge = null;
        BuildLevel(() =>
        {
            var door = Fixture("Door", 0f, 1.5f);
            hinge = Host.Make("Hinge", door.transform).transform;
            Host.Add<InteractionOpenDoor>(door, ("m_TargetTransform", hinge));
        });
        // The second press comes 0.1 s after opening, while the door still turns, and is refused.
        // Only one OpenDoor is reported, and the hinge ends up facing +x.
        Press("InteractP1");
        Host.Run(0.1f);
        Press("InteractP1");
        Host.Run(0.5f);
        Assert.Equal(1f, hinge.forward.x, 4);
        Assert.Equal(new[] { EInteractionType.OpenDoor }, Reported);

        // Closing takes under 0.6 s, counts as a second report and turns the hinge back to +z.
        Press("InteractP1");
        Host.Run(0.6f);
        Assert.Equal(1f, hinge.forward.z, 4);
        Assert.Equal(2, Reported.Length);
    }

    [Fact]
    public void TrashIsDisposedByCollisionAndByAHeldInteract()
    {
        Pickupable thrown = null, held = null;
        BuildLevel(() =>
        {
            Host.Add<InteractionDisposeTrash>(Fixture("Bin", 0f, -1.1f), ("m_ObjectName", "Kitchen"));
            held = Pickup(Body("Bag", 0f, 1.2f), EInteractableType.Solid | EInteractableType.Garbage);
            thrown = Pickup(Body("Thrown", 3f, -1.1f), EInteractableType.Solid | EInteractableType.Garbage);
        });
        // Thrown starts 3 along x from the bin, on the same line, and moves toward it at 6. Within
        // 1 s the contact disposes of it and logs one task whose Location is the bin's
        // m_ObjectName.
        thrown.GetComponent<Rigidbody>().velocity = new Vector3(-6f, 0f, 0f);
        Host.Run(1f);
        Assert.True(thrown == null);
        Assert.Equal("Kitchen", Tasks.allInteractions.Single().Location);

        // The first press picks up the bag and the second disposes of it into the bin while held,
        // which frees the player's hands.
        Press("InteractP1");
        Press("InteractP1");
        Assert.True(held == null);
        Assert.False(Player.IsHoldingObject);
        // Tasks logs the pickup too, so the held disposal is its third entry, at index 2.
        Assert.Equal(new[] { EInteractionType.DisposeTrash, EInteractionType.Pickup, EInteractionType.DisposeTrash }, Reported);
        Assert.Equal("Bag", Tasks.allInteractions[2].ObjectName);
    }

    [Fact]
    public void AMopMopsAPuddleFillsTheBucketAndADrainEmptiesIt()
    {
        ToolMop mop = null;
        MopBucket bucket = null;
        GameObject puddle = null, drain = null;
        BuildLevel(() =>
        {
            var mopObject = Body("Mop", 0f, 1f);
            Interactable(mopObject, EInteractableType.Mop);
            mopObject.AddComponent<Pickupable>();
            mop = Host.Add<ToolMop>(mopObject, ("m_FloatingInfo", Info(mopObject)));
            puddle = Fixture("Puddle", 0f, 0f);
            Host.Add<MopableLiquid>(puddle, ("m_InteractableProperties", EInteractableType.Liquid));
            var bucketObject = Fixture("Bucket", 0f, -1.1f, 0.4f);
            bucket = Host.Add<MopBucket>(bucketObject, ("m_FloatingInfo", Info(bucketObject)));
            bucketObject.AddComponent<InteractionFillBucket>();
            drain = Fixture("Drain", 5f, 0f);
            drain.AddComponent<InteractionEmptyBucket>();
        });
        // Mopping time adds up across presses. 1.5 s leaves the puddle and the mop without a
        // charge, and a further 0.7 s clears it. By the end of that press the charge is already in
        // the bucket, reported as FillBucket.
        Press("InteractP1");
        Press("InteractP1", 1.5f);
        Assert.False(puddle == null || mop.HasCharge);
        Press("InteractP1", 0.7f);
        Assert.True(puddle == null);
        Assert.False(mop.HasCharge || bucket.IsEmpty());
        Assert.Equal(EInteractionType.FillBucket, Reported.Last());
        Assert.Equal(EInteractableType.Liquid, bucket.HeldProperties);

        // The charge is set on the mop directly, and the player is moved 1.2 short of the drain
        // along z, so the next press empties the mop there.
        Host.SetField(mop, "m_IsHoldingLiquidCharge", true);
        Host.SetField(mop, "m_HeldLiquidProperties", EInteractableType.Liquid);
        Player.transform.position = new Vector3(5f, 0f, -1.2f);
        Press("InteractP1");
        Assert.False(mop.HasCharge);
        Assert.Equal(EInteractionType.EmptyBucket, Reported.Last());
        // The logged type joins the mop's own flag with the liquid it held.
        Assert.Equal(EInteractableType.Mop | EInteractableType.Liquid, Tasks.allInteractions.Last().ObjectType);
    }

    [Fact]
    public void TheBroomGathersDebrisIntoABallAndPushesItAndBallsCollectDebrisAndMerge()
    {
        GameObject ballPrefab = null, debrisPrefab = null;
        Debris[] swept = null;
        BuildLevel(() =>
        {
            ballPrefab = BallPrefab();
            debrisPrefab = DebrisPrefab();
            var broom = Body("Broom", 0f, 1f);
            Interactable(broom, EInteractableType.Solid);
            broom.AddComponent<Pickupable>();
            Host.Add<ToolBroom>(broom, ("m_DebrisBallPrefab", ballPrefab));
            swept = new[] { Body("Shard", 0.2f, 1.2f, 0.15f, "Debris"), Body("Shard", -0.2f, 1.3f, 0.15f, "Debris") }
                .Select(d => d.AddComponent<Debris>()).ToArray();
        });
        // Holding Interact through one frame after the pickup gathers both shards into one new
        // ball at z 1.25, between the shards at 1.2 and 1.3.
        Press("InteractP1");
        Host.SetInput("InteractP1", 1);
        Host.Frame(Host.FrameLength);
        var ball = Object.FindObjectsOfType<DebrisBall>().Single();
        Assert.True(swept.All(d => d.IsAttachedToBall));
        Assert.Equal(1.25f, ball.transform.position.z, 3);
        // Keeping Interact held for 0.5 s pushes the ball forward along z.
        Host.Run(0.5f);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0.05f);
        Host.SetInput("InteractP1", 0);

        // A second ball 0.9 to one side carries one piece, and a loose piece lies 0.6 to the other
        // side. In one frame the first ball absorbs the second ball and the loose piece, and the
        // carried piece ends up within 0.5 of its centre.
        Vector3 at = ball.transform.position;
        var smaller = Object.Instantiate(ballPrefab, at + new Vector3(0.9f, 0f, 0f), Quaternion.identity).GetComponent<DebrisBall>();
        var carried = Object.Instantiate(debrisPrefab).GetComponent<Debris>();
        smaller.AttachDebris(carried);
        var loose = Object.Instantiate(debrisPrefab, at + new Vector3(-0.6f, 0f, 0f), Quaternion.identity).GetComponent<Debris>();
        Host.Frame(Host.FrameLength);
        Assert.True(smaller == null);
        Assert.Same(ball, Object.FindObjectsOfType<DebrisBall>().Single());
        Assert.True(carried.IsAttachedToBall && loose.IsAttachedToBall);
        Assert.True((carried.transform.position - ball.transform.position).magnitude <= 0.5f);
    }

    [Fact]
    public void AThrownVaseBreaksIntoDebrisAndAThrownBallBreaksAndReports()
    {
        GameObject ballPrefab = null, debrisPrefab = null, bag = null;
        BuildLevel(() =>
        {
            var vase = Body("Vase", 0f, 1.2f);
            Interactable(vase, EInteractableType.Solid);
            vase.AddComponent<Pickupable>();
            vase.AddComponent<BreakableOnThrow>();
            debrisPrefab = DebrisPrefab();
            Host.Add<BreakableHandlerDebris>(vase, ("m_DebrisPrefabs", new[] { debrisPrefab }));
            Fixture("Wall", 0f, 3f);
            Fixture("Wall", 4f, 3f);
            ballPrefab = BallPrefab();
            var resting = Body("Vase", -4f, 1f);
            resting.AddComponent<BreakableOnThrow>();
            Host.Add<BreakableHandlerDebris>(resting, ("m_DebrisPrefabs", new[] { debrisPrefab }));
            bag = Body("Bag", -4f, -1f);
        });
        // Thrown with a 2 s hold toward the wall at z 3, the vase breaks into 5 pieces within 0.5
        // s.
        Press("InteractP1");
        Press("ThrowP1", 2f);
        Host.Run(0.5f);
        Assert.Equal(5, Object.FindObjectsOfType<Debris>().Length);

        // The ball starts 2 short of the second wall and moves at 8. Breaking destroys it, reports
        // BreakDebrisBall and releases its piece with some velocity.
        var ball = Object.Instantiate(ballPrefab, new Vector3(4f, 0f, 1f), Quaternion.identity).GetComponent<DebrisBall>();
        var debris = Object.Instantiate(debrisPrefab).GetComponent<Debris>();
        ball.AttachDebris(debris);
        ball.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 8f);
        Host.Run(0.2f);
        Assert.True(ball == null);
        Assert.Equal(EInteractionType.BreakDebrisBall, Reported.Last());
        Assert.False(debris.IsAttachedToBall);
        Assert.True(debris.GetComponent<Rigidbody>().velocity.magnitude > 0f);

        // A resting vase breaks when a fast body strikes it.
        int before = Object.FindObjectsOfType<Debris>().Length;
        // The bag's centre is 2 behind the resting vase along z, and the hit adds five pieces.
        bag.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 8f);
        Host.Run(0.3f);
        Assert.Equal(before + 5, Object.FindObjectsOfType<Debris>().Length);
    }
}
