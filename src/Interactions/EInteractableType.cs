using System;

namespace Interactions
{
    /// <summary>
    /// Flags, so values combine bitwise; each member but None, the empty set, is a distinct power of two.
    /// </summary>
    [Flags]
    public enum EInteractableType
    {
        None = 0,
        Solid = 1,
        Garbage = 2,
        Liquid = 4,
        Flammable = 8,
        Mop = 16,
        Player = 32
    }
}
