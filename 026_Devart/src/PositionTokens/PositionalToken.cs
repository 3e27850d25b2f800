/*
 * Provides a token with no text that only marks one point in the source. Start and End both return
 * the Point given to the constructor, so its length is zero.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace PositionTokens
{
	/// <summary>
	/// Empty token that only marks a position in the text.
	/// </summary>
	internal class PositionalToken : IToken, ICodeToken
	{
		private Point position;
		private int realType;

		public PositionalToken(Point position)
		{
			this.position = position;
		}

		public Point End { get { return position; } }
		public bool IsEof { get { return false; } }
		public bool IsHidden { get { return false; } }
		public int RealType { get { return realType; } set { realType = value; } }
		public Point Start { get { return position; } }
		public string Text { get { return string.Empty; } }
		public Devart.Shell.TextSpan TextSpan { get { return Devart.Shell.TextSpan.Empty; } }
		/// <summary>
		/// Type is fixed at 0 and Text is empty, whatever RealType is set to.
		/// </summary>
		public int Type { get { return 0; } }
		public bool IsKeyword()
		{
			return false;
		}
		public bool IsComplete { get { return true; } }
	}
}
