/*
 * Wraps encoding lookup, returning either the platform default or the encoding for a numeric
 * code-page identifier.
 */
namespace Devart.Data.MySql {
using System.Text;


	internal static class EncodingHelper
	{
		public static Encoding DefaultEncoding
		{
			get
			{
				return Encoding.Default;
			}
		}

		public static Encoding GetEncoding(int charset)
		{
			return Encoding.GetEncoding(charset);
		}
	}
}
