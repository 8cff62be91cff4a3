/*
 * Combinable bit flags stored in a short: each named option has its own bit, and None clears them
 * all.
 */
namespace CapSure2.DrawingTool.Decorators
{
    using System;

    [Flags]
    public enum ArrowDecoratorSettings : short
    {
        None = 0,
        StartPoint = 1 << 0,
        EndPoint = 1 << 1,

        GapDirection = 1 << 2,
        SwapStartWithEnd = 1 << 3,

        AddDelimitationLines = 1 << 4,
        AddGapLines = 1 << 5
    }
}
