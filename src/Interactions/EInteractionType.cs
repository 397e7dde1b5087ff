/*
 * Enumerates interaction kinds; NoInteraction is first, so it is the default value.
 */
namespace Interactions
{
    public enum EInteractionType
    {
        NoInteraction,
        DisposeTrash,
        EmptyBucket,
        FillBucket,
        OpenDoor,
        Pickup,
        BreakDebrisBall
    }
}
