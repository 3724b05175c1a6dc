/*
 * Bit and text helpers used in framing and display: splitting words into bytes, reading big-endian
 * pairs, fixed-width hex text and hex parsing.
 */
using System;

namespace Communicator.Util
{
    public static class ByteExtension
    {
        public static char ToAscii(this byte value)
        {
            // Printable ASCII from 0x20 to 0x7E passes through; anything else shows as a space.
            if (0x20 <= value && value <= 0x7e)
                return (char)value;
            return (char)0x20;
        }

        public static string ToHexString(this byte value)
        {
            return value.ToString("X2");
        }
    }

    public static class ShortExtension
    {
        /// <summary>
        /// X4 prints the two's-complement bits, so -1 gives FFFF.
        /// </summary>
        public static string ToHexString(this short value)
        {
            return value.ToString("X4");
        }
    }

    public static class UshortExtension
    {
        public static byte h(this ushort value)
        {
            return (byte) ((value >> 8) & 0xff);
        }

        public static byte l(this ushort value)
        {
            return (byte) ((value & 0xff));
        }

        public static ushort BigEndianWord(this byte[] buff, int offset)
        {
            // High byte first: bytes 0x12, 0x34 give 0x1234.
            return (ushort)((buff[offset] << 8) | buff[offset + 1]);
        }

        public static uint BigEndianUint(this ushort[] buff, int offset)
        {
            // The first word is the high half: {0x0001, 0x0002} gives 0x00010002.
            return (uint)((buff[offset] << 16) | buff[offset + 1]);
        }

        public static ushort SwapEndianWord(this ushort value)
        {
            // Exchanges the two bytes: 0x1234 becomes 0x3412.
            return (ushort)(((ushort)(value >> 8) & 0xff) | ((ushort)(value << 8) & 0xff00));
        }

        public static string ToHexString(this ushort value)
        {
            return value.ToString("X4");
        }
    }

    public static class UintExtension
    {
        /// <summary>
        /// b3 is the most significant byte and b0 the least; word_h and word_l are the upper and
        /// lower 16 bits.
        /// </summary>
        public static byte b3(this uint value)
        {
            return (byte)((value >> 24) & 0xff);
        }

        public static byte b2(this uint value)
        {
            return (byte)((value >> 16) & 0xff);
        }

        public static byte b1(this uint value)
        {
            return (byte)((value >> 8) & 0xff);
        }

        public static byte b0(this uint value)
        {
            return (byte)((value) & 0xff);
        }

        public static ushort word_h(this uint value)
        {
            return (ushort)((value >> 16) & 0xffff);
        }

        public static ushort word_l(this uint value)
        {
            return (ushort)((value) & 0xffff);
        }

        public static string ToHexString(this uint value)
        {
            return value.ToString("X8");
        }


    }

    public static class IntExtension
    {
        public static string ToHexString(this int value)
        {
            // Negative values print their bits, so -1 gives FFFFFFFF.
            return value.ToString("X8");
        }
    }


    public static class StringExtension
    {
        public static bool IsHex(this string s, int length)
        {
            bool b = true;

            // False for empty text or text longer than length; otherwise every character must be
            // 0-9, a-f or A-F.
            if (s.Length == 0 || s.Length > length)
            {
                b = false;

            }
            else
            {
                foreach (char c in s)
                {
                    if (!Uri.IsHexDigit(c))
                    {
                        b = false;
                        break;
                    }
                }
            }

            return b;
        }

        public static ushort ToHexUshort(this string s)
        {
            // Empty text gives 0; the unchecked cast keeps only the low 16 bits, so "12345" gives
            // 0x2345.
            return s.Length == 0 ? ushort.MinValue : unchecked((ushort)Convert.ToInt32(s, 16));
        }
        
        public static uint ToHexUint(this string s)
        {
            // Empty text gives 0; a non-hex character makes Convert throw a FormatException.
            return s.Length == 0 ? uint.MinValue : Convert.ToUInt32(s, 16);
        }
    }
}
