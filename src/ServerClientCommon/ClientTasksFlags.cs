/*
 * Bit set of client tasks; [Flags] lets values combine bitwise.
 */
using System;

namespace ServerClientCommon
{
    [Flags]
    public enum ClientTasksFlags : int
    {
        None = 0,
        InviteRedeem = 2 // bit 0 is CONSTANTS.TaskID.RateTheGame
    }
}
