namespace ServerClientCommon
{
    public struct ClientATM
    {
        public byte Level;
        public ClientItemCondition Condition;
        public int LastTime; // Ready: last collection time; Upgrading: finish time
    }
}
