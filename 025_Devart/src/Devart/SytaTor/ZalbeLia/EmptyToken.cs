/*
 * A zero-width token that stands in for a missing name part, for example between two dots. Its
 * start and end are both the start of the dot that created it, its text is empty, and its type is
 * 0.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	internal class EmptyToken : IToken
	{
		private Point position;

		public EmptyToken(Point position)
		{
			this.position = position;
		}

		public Point End
		{
			get { return position; }
		}

		public bool IsEof
		{
			get { return false; }
		}

		public bool IsHidden
		{
			get { return false; }
		}

		public int RealType { get; set; }

		public Point Start
		{
			get { return position; }
		}

		public string Text
		{
			get { return string.Empty; }
		}

		public TextSpan TextSpan
		{
			get { return TextSpan.Empty; }
		}

		public int Type
		{
			get { return 0; }
		}

		public bool IsKeyword
		{
			get { return false; }
		}

		public bool IsComplete
		{
			get { return true; }
		}
	}
}
