using System;

namespace ServerClientCommon
{
    [Flags]
    public enum ClientBuildingExtraFlags : byte
    {
        None = 0,
        Repairing = 1 // the building is in the inventory, not placed in the base
    }
}
