/*
 * Byte outcome of an attack; the rules compare results against Win.
 */
namespace ServerClientCommon
{
    public enum AtckResult : byte
    {
        Loose = 0,
        Win = 1
    }
}
