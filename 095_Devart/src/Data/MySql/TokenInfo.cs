/*
 * Holds a token's text together with a length that is stored as given and not checked against the
 * text.
 */
namespace Devart.Data.MySql
{
	internal class TokenInfo
	{
		public string Text;

		public int Length;

		public TokenInfo(string text, int length)
		{
			this.Text = text;
			this.Length = length;
		}
	}
}
