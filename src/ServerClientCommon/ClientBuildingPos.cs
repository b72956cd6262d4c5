namespace ServerClientCommon
{
    // A point of the base grid: X and Z 0..10000 across the level, Y 0..10000 across its height range
    public struct ClientBuildingPos
    {
        public short X;
        public short Y;
        public short Z;
    }
}
