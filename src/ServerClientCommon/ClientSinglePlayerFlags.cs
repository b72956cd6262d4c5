/*
 * Mission progress bits that FinishAttack only adds; SPStars reports the highest star.
 */
using System;

namespace ServerClientCommon
{
    [Flags]
    public enum ClientSinglePlayerFlags : byte
    {
        None = 0,
        Finished = 1,
        LootTaken = 2,
        Star1 = 4,
        Star2 = 8,
        Star3 = 16
    }
}
