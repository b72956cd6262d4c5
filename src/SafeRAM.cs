using System;

// Keeps battle counters and hit points XOR-masked in memory, so memory scanners cannot find or patch the plain values
public static class SafeRAM
{
    public class SafeInt
    {
        private readonly int key = Random.Shared.Next();
        private int masked;

        public SafeInt(int value)
        {
            Value = value;
        }

        public int Value
        {
            get { return masked ^ key; }
            set { masked = value ^ key; }
        }
    }

    public class SafeFloat
    {
        private readonly int key = Random.Shared.Next();
        private int masked;

        public SafeFloat(float value)
        {
            Value = value;
        }

        public float Value
        {
            get { return BitConverter.Int32BitsToSingle(masked ^ key); }
            set { masked = BitConverter.SingleToInt32Bits(value) ^ key; }
        }
    }
}
