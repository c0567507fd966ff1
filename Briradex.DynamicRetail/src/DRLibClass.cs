/*
 * Static helpers that map bytes to and from strings one character per byte, plus upper-case hex
 * formatting; a null array gives "" and an empty string gives an empty array.
 */
using System;
using System.Linq;
using System.Text;

namespace Briradex.DynamicRetail
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("ABE236DF-2D88-4000-B003-E8478BCE49FF")]
    internal static class DRLibClass
    {
        /// <summary>
        /// Converts a byte array to an ASCII string, skipping zero bytes.
        /// </summary>
        /// <param name="bytes">byte array</param>
        public static string ByteArray2String(byte[] bytes)
        {
            if(bytes == null)
            {
                return "";
            }

            // The byte count is only a capacity hint, because zero bytes are dropped; {0x41, 0x00,
            // 0x42} gives "AB".
            StringBuilder stringBuilder = new StringBuilder(bytes.GetLength(0));

            foreach(byte byteCache in bytes)
            {
                if(byteCache != 0)
                {
                    // Each byte becomes the character with the same code, 0 to 255, so bytes above
                    // 127 produce characters outside ASCII.
                    stringBuilder.Append((char)byteCache);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts an ASCII string to a byte array.
        /// </summary>
        /// <param name="text">string</param>
        public static byte[] String2ByteArray(string text)
        {
            if(String.IsNullOrEmpty(text))
            {
                return new byte[0];
            }

            byte[] bytes = new byte[text.Length];
            int index = 0;

            foreach(char character in text)
            {
                bytes[index] = (byte)character;
                index++;
            }

            return bytes;
        }

        /// <summary>
        /// Converts a byte array to a HEXA string.
        /// </summary>
        /// <param name="bytes">byte array</param>
        public static string ToHexString(byte[] bytes)
        {
            if (bytes == null)
            {
                return "";
            }

            char[] hexArray = "0123456789ABCDEF".ToCharArray();
            // Two hex digits per byte; an empty array gives "".
            char[] hexChars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int v = bytes[i];
                // High nibble first, then low nibble; 0x3C gives "3C".
                hexChars[i * 2] = hexArray[v >> 4];
                hexChars[i * 2 + 1] = hexArray[v & 0x0F];
            }
            return new string(hexChars);
        }
    }
}
