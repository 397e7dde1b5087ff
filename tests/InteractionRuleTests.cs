/*
 * Checks single interaction rules: which object types an interaction accepts, which of several
 * interactions on one object the player's Interactable picks, when a bucket, mop and drain accept
 * each other, and how often debris bursts and when disposal takes an impact instead. Each level is
 * built inside BuildLevel. Fields are then changed directly or time is run with Host.Run, so that
 * each assertion isolates one rule.
 */
using EngineHost;
using Interactions;
using UnityEngine;
using Xunit;

public class InteractionRuleTests : LevelTest
{
    /// <summary>
    /// The accepted and refused types and the priority are public fields, so a test can change the
    /// rule after the component is added. It always reports itself as OpenDoor.
    /// </summary>
    class RuleInteraction : InteractionBase
    {
        public EInteractableType Inclusive, Exclusive;
        public int Priority;
        protected override EInteractableType InclusiveTypes => Inclusive;
        protected override EInteractableType ExclusiveTypes => Exclusive;
        public override EInteractionType InteractionType => EInteractionType.OpenDoor;
        public override int InteractionPriority => Priority;
    }

    [Fact]
    public void CanInteractWithNeedsEveryInclusiveFlagAndNoExclusiveOne()
    {
        var rule = Host.Make("Rule").AddComponent<RuleInteraction>();
        rule.Inclusive = EInteractableType.Solid | EInteractableType.Garbage;
        rule.Exclusive = EInteractableType.Liquid;
        // Extra flags such as Mop don't matter while both inclusive flags are present. Missing
        // Garbage, or adding the excluded Liquid, refuses. With a null interactor these outcomes
        // come from the flags alone.
        Assert.True(rule.CanInteractWith(EInteractableType.Solid | EInteractableType.Garbage | EInteractableType.Mop, null));
        Assert.False(rule.CanInteractWith(EInteractableType.Solid, null));
        Assert.False(rule.CanInteractWith(EInteractableType.Solid | EInteractableType.Garbage | EInteractableType.Liquid, null));
        // With no inclusive flags every type passes except one carrying an exclusive flag.
        rule.Inclusive = EInteractableType.None;
        Assert.True(rule.CanInteractWith(EInteractableType.Mop, null));
        Assert.False(rule.CanInteractWith(EInteractableType.Liquid, null));
    }

    [Fact]
    public void TheLowestPriorityValidInteractionWinsAndAHolderPicksUpNothingMore()
    {
        RuleInteraction first = null, invalid = null;
        Pickupable box = null, other = null;
        BuildLevel(() =>
        {
            box = Pickup(Body("Box", 0f, 1.2f), EInteractableType.Solid);
            first = box.gameObject.AddComponent<RuleInteraction>();
            invalid = box.gameObject.AddComponent<RuleInteraction>();
            other = Pickup(Body("Other", 1f, 1.2f), EInteractableType.Solid);
        });
        var dummy = Player.GetComponent<Interactable>();
        first.Inclusive = EInteractableType.Player;
        first.Priority = -1;
        // invalid ranks lower, -2 against -1, but needs Mop, which the player lacks. It is
        // therefore skipped and first is returned.
        invalid.Inclusive = EInteractableType.Mop;
        invalid.Priority = -2;
        Assert.Same(first, dummy.FindValidInteraction(box.gameObject));
        // At priority 1, first falls behind the box's Pickupable, so the Pickupable's rank lies
        // between -1 and 1.
        first.Priority = 1;
        Assert.Same(box, dummy.FindValidInteraction(box.gameObject));

        // While the box is held, no other pickup is valid for the player, whether asked of the
        // Pickupable or of the player's lookup.
        Press("InteractP1");
        Assert.True(box.IsBeingHeld);
        Assert.False(other.CanInteractWith(EInteractableType.Player, dummy));
        Assert.Null(dummy.FindValidInteraction(other.gameObject));
    }

    [Fact]
    public void AFullBucketOrUnchargedMopRefusesFillingAndAnEmptyOneRefusesEmptying()
    {
        MopBucket bucket = null;
        InteractionFillBucket fill = null;
        InteractionEmptyBucket drain = null;
        Interactable bucketUser = null, mopUser = null;
        ToolMop mop = null;
        BuildLevel(() =>
        {
            var bucketObject = Fixture("Bucket", 5f, 5f);
            // With m_MaxCharges 1, a single AddCharge fills the bucket, and the final checks rely
            // on that.
            bucket = Host.Add<MopBucket>(bucketObject, ("m_MaxCharges", 1), ("m_FloatingInfo", Info(bucketObject)));
            fill = bucketObject.AddComponent<InteractionFillBucket>();
            bucketUser = Interactable(bucketObject, EInteractableType.Mop);
            var mopObject = Body("Mop", -5f, 5f);
            mopUser = Interactable(mopObject, EInteractableType.Mop);
            mop = Host.Add<ToolMop>(mopObject, ("m_FloatingInfo", Info(mopObject)));
            drain = Fixture("Drain", 5f, -5f).AddComponent<InteractionEmptyBucket>();
        });
        Assert.False(fill.CanInteractWith(EInteractableType.Mop, mopUser));
        Assert.False(drain.CanInteractWith(EInteractableType.Mop, mopUser));
        Assert.False(drain.CanInteractWith(EInteractableType.Mop, bucketUser));
        // Once the mop holds a charge, filling becomes valid.
        Host.SetField(mop, "m_IsHoldingLiquidCharge", true);
        Assert.True(fill.CanInteractWith(EInteractableType.Mop, mopUser));
        // One Liquid charge reaches the maximum of 1. Filling is now refused, and the bucket may
        // be emptied at the drain.
        bucket.AddCharge(EInteractableType.Liquid);
        Assert.False(fill.CanInteractWith(EInteractableType.Mop, mopUser));
        Assert.True(drain.CanInteractWith(EInteractableType.Mop, bucketUser));
    }

    [Fact]
    public void DebrisBurstsOncePerImpactAndAValidInteractionStopsABreak()
    {
        BreakableHandlerDebris handler = null;
        GameObject bottle = null;
        BuildLevel(() =>
        {
            handler = Host.Add<BreakableHandlerDebris>(Host.Make("Vase", x: 5f), ("m_DebrisPrefabs", new[] { DebrisPrefab() }));
            Host.Add<InteractionDisposeTrash>(Fixture("Bin", -5f, 3f));
            bottle = Body("Bottle", -5f, 1f);
            Interactable(bottle, EInteractableType.Solid | EInteractableType.Garbage);
            bottle.AddComponent<BreakableOnThrow>();
            bottle.AddComponent<BreakableHandlerDebris>();
        });
        // Two breaks in a row give 5 pieces, not 10, so the second call is ignored. After 0.3 s a
        // third break adds 5 more, so each break makes 5 pieces and the block lasts less than 0.3
        // s.
        handler.BreakObject();
        handler.BreakObject();
        Assert.Equal(5, Object.FindObjectsOfType<Debris>().Length);
        Host.Run(0.3f);
        handler.BreakObject();
        Assert.Equal(10, Object.FindObjectsOfType<Debris>().Length);

        // The bottle's centre is 2 from the bin's along z, and it moves toward it at 9. It is
        // Garbage, and the count staying at 10 shows that the impact disposed of it rather than
        // breaking it.
        bottle.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 9f);
        Host.Run(0.2f);
        // Unity's equality reports a destroyed object as null, which is how destruction is checked
        // here.
        Assert.True(bottle == null);
        Assert.Equal(10, Object.FindObjectsOfType<Debris>().Length);
    }
}
