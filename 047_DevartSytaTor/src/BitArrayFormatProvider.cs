/*
 * Formats a BitArray as a string of '1' and '0' characters, one per bit in enumeration order, when
 * this type is passed as the provider to String.Format; any other argument falls back to its own
 * ToString, and null stays null.
 */
using System;
using System.Collections;
using System.Text;

namespace Devart.SytaTor
{
    public class BitArrayFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Example: a BitArray holding true, false, true gives "101", and an empty BitArray gives
        /// an empty string.
        /// </summary>
        public static string BitArrayToStr(BitArray bits)
        {
            var buffer = new StringBuilder();
            foreach (bool bit in bits)
            {
                buffer.Append(bit ? '1' : '0');
            }
            return buffer.ToString();
        }
        
        /// <summary>
        /// The method to format an array as a string.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="arg"></param>
        /// <param name="formatProvider"></param>
        /// <returns></returns>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            BitArray bits = arg as BitArray;
            if (bits != null)
            {
                return BitArrayToStr(bits);
            }
            return arg == null ? null : arg.ToString();
        }

        /// <summary>
        /// Returns itself only when asked for ICustomFormatter, which is how String.Format comes to
        /// call Format for each argument.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            return formatType == typeof (ICustomFormatter) ? this : null;
        }
    }
}
