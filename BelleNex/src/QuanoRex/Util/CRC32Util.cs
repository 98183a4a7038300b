using System.Text;

namespace QuanoRex.Util
{
    /// <summary>
    /// Table-driven reflected CRC-32. The defaults (0xEDB88320, seed 0xFFFFFFFF, final complement)
    /// give the common CRC-32, where "123456789" yields 0xCBF43926.
    /// </summary>
    public class CRC32Util
    {
        /// <summary>
        /// Compute CRC on an input string
        /// </summary>
        /// <param name="inStr">Input string to calculate CRC for (note: will force ASCII encoding)</param>
        public uint Compute(string inStr)
        {
            // ASCII turns every non-ASCII character into '?', so strings differing only in such
            // characters get the same CRC.
            return Compute(Encoding.ASCII.GetBytes(inStr));
        }

        /// <summary>
        /// Compute CRC on an array of bytes
        /// </summary>
        /// <param name="bytes">Input array to calculate CRC for</param>
        public uint Compute(byte[] bytes)
        {
            uint crc = p_seed;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Reflected form: the low byte of the running CRC, xored with the input byte,
                // selects the table entry.
                byte index = (byte)(((crc) & 0xff) ^ bytes[i]);
                crc = (crc >> 8) ^ p_table[index];
            }
            // With the default seed, an empty input returns ~0xFFFFFFFF = 0.
            return ~crc;
        }

        /// <summary>
        /// Initializes a CRC util class with the default polynomial and seed
        /// </summary>
        public CRC32Util()
            : this(DefaultPolynomial, DefaultSeed)
        {
        }

        /// <summary>
        /// Initializes a CRC util class with the provided polynomial and seed
        /// </summary>
        /// <param name="inPolynomial">Polynomial to be used on CRC calculation</param>
        /// <param name="inSeed">Seed to be used on CRC calculation</param>
        public CRC32Util(uint inPolynomial, uint inSeed)
        {
            p_seed = inSeed;

            uint polynomial = inPolynomial;
            p_table = new uint[256];

            uint temp = 0;
            // Each entry is its index byte pushed through eight shift-and-conditional-xor steps of
            // the polynomial.
            for (uint i = 0; i < p_table.Length; ++i)
            {
                temp = i;

                for (int j = 8; j > 0; j--)
                {
                    if ((temp & 1) == 1)
                        temp = (uint)((temp >> 1) ^ polynomial);
                    else
                        temp >>= 1;
                }

                p_table[i] = temp;
            }
        }

        private uint[] p_table;
        private uint p_seed;
        private const uint DefaultPolynomial = 0xedb88320;
        private const uint DefaultSeed = 0xffffffff;
    }
}
