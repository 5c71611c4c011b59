namespace GS2Downloader
{
    /// <summary>
    ///     Computes checksums with <see href="http://en.wikipedia.org/wiki/Cyclic_redundancy_check">Cyclic Redundancy Check</see> algorithm,
    ///     using a lookup table for maximum performance.
    /// </summary>
    public class Crc
    {
        /// <summary>
        /// 98309 is 0x18005; only the low 16 bits survive the ushort cast, so the reflected step
        /// XORs with 0x8005.
        /// </summary>
        private const ulong polynomial = 98309ul;

        private ushort[] table = new ushort[256];

        /// <summary>
        ///     Initializes a new instance of the <see cref="Crc"/> class.
        /// </summary>
        public Crc()
        {
            // Builds one 16-bit entry per possible byte value so the checksum loop does a single
            // lookup per input byte.
            for (ushort i = 0; i < table.Length; ++i)
            {
                ushort value = 0;
                ushort temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    // Reflected (LSB-first) bit step: the low bit of value XOR data decides
                    // whether the polynomial is folded in.
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ (long)polynomial);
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

        /// <summary>
        ///     Calculates the checksum of byte stream.
        /// </summary>
        /// <param name="bytes">The bytes to calculate checksum for.</param>
        public ushort ComputeChecksum(byte[] bytes, ushort length)
        {
            // Starts from zero with no final XOR; both ends of the link must use the same
            // convention or every block fails the check.
            ushort crc = 0;
            // Only the first length bytes are covered; length must not exceed bytes.Length or
            // indexing throws.
            for (int i = 0; i < length; ++i)
            {
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }
            return crc;
        }

        /// <summary>
        ///     Calculates the checksum as a byte array of byte stream.
        /// </summary>
        /// <param name="bytes">The bytes to calculate checksum for.</param>
        public byte[] ComputeChecksumBytes(byte[] bytes, ushort length)
        {
            ushort crc = ComputeChecksum(bytes, length);
            // High byte first, so the result reads big-endian regardless of host byte order.
            return new byte[] { (byte)(crc >> 8), (byte)(crc & 0xFF), };
        }

        /// <summary>
        /// Byte-sum checksum over a framed block: bytes[1] and bytes[2] give a big-endian payload
        /// length that starts at offset 3.
        /// </summary>
        public byte EasyCRC(byte[] bytes)
        {
            // Sum wraps modulo 256, so header bytes and payload all fold into one byte.
            byte crc = (byte)(bytes[0] + bytes[1] + bytes[2]);
            // Reads bytes 3 through 2+length; the array must hold at least length+3 bytes.
            for(int i = 0; i < bytes[1] * 256 + bytes[2]; i++) {
                crc += bytes[i + 3];
            }
            return crc;
        }
    }
}
