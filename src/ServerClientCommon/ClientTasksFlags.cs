using System;

namespace ServerClientCommon
{
    [Flags]
    public enum ClientTasksFlags : int
    {
        None = 0,
        InviteRedeem = 2 // GUESS: bit 0 is CONSTANTS.TaskID.RateTheGame
    }
}
