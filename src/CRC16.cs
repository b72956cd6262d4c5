/*
 * Computes a table-driven 16-bit CRC. MakeTable fills the shared 256-entry table from a polynomial
 * and must run before ComputeChecksum.
 */
using System.Net.Sockets;

//..........CRC................
internal static class CRC16
{
    private static readonly ushort[] table = new ushort[256];
    /// <summary>
    /// startIndex lets a caller skip leading bytes. The CRC starts at 0 and has no final XOR.
    /// </summary>
    public static ushort ComputeChecksum(byte[] bytes, ushort startIndex)
    {
        ushort crc = 0;
        for (ushort i = startIndex; i < bytes.Length; ++i)
        {
            byte index = (byte)(crc ^ bytes[i]);
            crc = (ushort)((crc >> 8) ^ table[index]);
        }
        return crc;
    }
    public static void MakeTable(ushort Polynomial)
    {
        ushort value;
        ushort temp;
        for (ushort i = 0; i < table.Length; ++i)
        {
            value = 0;
            temp = i;
            for (byte j = 0; j < 8; ++j)
            {
                // Processes bits least significant first, so the polynomial is used in reflected
                // form.
                if (((value ^ temp) & 0x0001) != 0)
                {
                    value = (ushort)((value >> 1) ^ Polynomial);
                }
                else
                {
                    value >>= 1;
                }
                temp >>= 1;
            }
            table[i] = value;
        }
    }
}
