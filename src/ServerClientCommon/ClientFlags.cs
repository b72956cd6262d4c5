/*
 * Byte flag set with only None, valued zero, defined.
 */
using System;

namespace ServerClientCommon
{
    [Flags]
    public enum ClientFlags : byte
    {
        None = 0
    }
}
