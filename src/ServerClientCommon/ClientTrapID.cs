/*
 * Trap type IDs as bytes; only None, zero, is defined.
 */
namespace ServerClientCommon
{
    public enum ClientTrapID : byte
    {
        None = 0
    }
}
