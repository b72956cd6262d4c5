/*
 * Byte-sized condition enum whose only member, Free, is zero.
 */
namespace ServerClientCommon
{
    public enum ClientCondition : byte
    {
        Free = 0
    }
}
