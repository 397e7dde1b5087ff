using System;

namespace Interactions
{
    /// <summary>
    /// Flags, so values combine bitwise; each member is a distinct power of two.
    /// </summary>
    [Flags]
    public enum EInteractableType
    {
        Solid = 1,
        Garbage = 2,
        Liquid = 4,
        Flammable = 8,
        Mop = 16,
        Player = 32
    }
}
