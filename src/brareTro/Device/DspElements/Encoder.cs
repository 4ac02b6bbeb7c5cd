using System.Text;

namespace brareTro.Device.DspElements
{
    /// <summary>
    /// Reverse of Common.CommandDataBuilder: the first four characters of each 8-character group
    /// are the little-endian bytes of one int.
    /// </summary>
    public static class Encoder
    {
        /// <summary>
        /// The decoded bytes as text, with NULs dropped.
        /// </summary>
        public static string Decode(string argumentData)
        {
            var text = new StringBuilder();
            foreach (var b in DecodeBytes(argumentData))
            {
                if (b != 0)
                {
                    text.Append((char)b);
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// A character from 73 up was a byte from 64 up plus 9; below that, a byte plus 0x30. The
        /// characters are read as the Windows-1252 bytes CommandDataBuilder wrote. Null gives no
        /// bytes.
        /// </summary>
        public static byte[] DecodeBytes(string argumentData)
        {
            if (argumentData == null)
            {
                return new byte[0];
            }

            var characters = Encoding.GetEncoding(1252).GetBytes(argumentData);
            var bytes = new byte[argumentData.Length / 8 * 4];
            for (var i = 0; i < bytes.Length; i++)
            {
                var c = characters[(i / 4) * 8 + (i % 4)];
                bytes[i] = (byte)(73 <= c ? c - 9 : c - 0x30);
            }

            return bytes;
        }
    }
}
