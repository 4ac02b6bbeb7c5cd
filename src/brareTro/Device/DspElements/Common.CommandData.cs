/*
 * Encodes int arguments into the text form of a device command with a check value, and decodes
 * response arguments back into ints. CommandDataBuilder maps each int's four little-endian bytes
 * to characters. BuildCrcCheckValue then runs a 16-bit CRC (polynomial 0x8005, seed 0xFFFF) over
 * the code-page-1252 bytes of that text, and the result is command$data$crc. The read methods
 * decode the argument text through Encoder and then split it into little-endian ints.
 */
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.Linq;
using System.Text;
using AmpMonitor.Device.Responses;

namespace brareTro.Device.DspElements
{
    public partial class Common
    {
        /// <summary>
        /// Code page 1252, which the CRC reads, is only available once its provider is registered.
        /// </summary>
        static Common()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public string CommandDataBuilder(string command, int[] dataToAdd)
        {
            var tempBuffer = new StringBuilder();
            // Only indices 0–3 are written for each int, so positions 4–7 stay 0. Each int
            // therefore adds eight characters, and the last four are '\0'.
            var byteBuffer = new byte[8];
            
            foreach (var i in dataToAdd)
            {
                var intBytes = BitConverter.GetBytes(i);
                // GetBytes follows the host's byte order, so reversing on a big-endian host keeps
                // the low byte first.
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(intBytes);
                }

                var index = 0;
                foreach (var b in intBytes)
                {
                    // For bytes of 64 or more, 9 is added; for smaller bytes, 0x30 ('0') is added.
                    // For example, 100 (0x64) becomes 'm' (109) and 1 becomes '1', so 100 encodes
                    // as "m000". Bytes above 246 wrap past 255: 250 becomes 3.
                    if (64 <= b)
                    {
                        byteBuffer[index] = (byte) (b + 9);
                    }
                    else
                    {
                        byteBuffer[index] = (byte) (b + 0x30);
                    }
                    
                    index++;
                }

                tempBuffer.Append(Encoding.GetEncoding(1252).GetString(byteBuffer));
            }

            var crc = BuildCrcCheckValue(tempBuffer.ToString());
            // Example layout: a command, then "$", the encoded data, "$", and the CRC as a decimal
            // number from 0 to 65535.
            return command + "$" + tempBuffer + crc;
        }

        private static string BuildCrcCheckValue(string dataToCalc)
        {
            var calcByte = Encoding.GetEncoding(1252).GetBytes(dataToCalc).ToList();

            var crc = 0xFFFF;
            
            var index = 0;
            // The loop always reads element 0 and then removes it, so the bytes are fed in order
            // from the front.
            while (0 != calcByte.Count)
            {
                crc = Crc16(calcByte[index], crc);
                calcByte.RemoveAt(0);
            }

            return "$" + crc.ToString(CultureInfo.InvariantCulture);
        }

        private static int Crc16(byte addData, int crc16)
        {
            for (var idx = 0; 8 > idx; idx++)
            {
                // The data bit is shifted in MSB first. When the top bit is set, the register is
                // shifted within 16 bits and XORed with 0x8005; otherwise it is simply shifted.
                // After that, 1 is added when the current data bit is set.
                if ((crc16 & 0x8000) != 0)
                {
                    crc16 = (((crc16 & 0x7FFF) << 1)) ^ 0x8005;
                }
                else
                {
                    crc16 <<= 1;
                }

                if ((addData & 0x80) != 0)
                {
                    crc16++;
                }

                addData <<= 1;
            }
            
            // Masking keeps the result within 0..0xFFFF.
            return (crc16 & 0xFFFF);
        }

        public int ReadActualValue(ResponseData inputData)
        {
            // Returns 0 when the response decodes to no values.
            return GetDecodedValues(inputData).FirstOrDefault();
        }

        public string ReadSignatureValue(ResponseData inputData)
        {
            return Encoder.Decode(inputData.ArgumentData);
        }

        public int[] ReadResponseValues(ResponseData inputData)
        {
            return GetDecodedValues(inputData);
        }

        /// <summary>
        /// The ints CommandDataBuilder put between the first and the last '$'; none when the
        /// line has no such part.
        /// </summary>
        public static int[] GetDecodedValues(ResponseData inputData)
        {
            var bytes = Encoder.DecodeBytes(inputData.ArgumentData);
            // A trailing remainder of fewer than four bytes is ignored; for example, 9 bytes give
            // 2 values.
            var values = new int[bytes.Length / 4];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(i * 4));
            }

            return values;
        }
    }
}
