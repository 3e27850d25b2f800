/*
 * A synthetic token for a completed argument list inside a dotted name. It has no position and its
 * type is 0, so the identifier states recognise it by its class and not by its type.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public class FunctionCallOperatorToken : IToken
	{
		public static string OperatorText
		{
			get { return "()"; }
		}

		public Point End
		{
			get { return Point.Empty; }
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
			get { return Point.Empty; }
		}

		public string Text
		{
			get { return OperatorText; }
		}

		public TextSpan TextSpan
		{
			get { return TextSpan.Empty; }
		}

		public int Type
		{
			get { return 0; }
		}

		/// <summary>
		/// True when the text matches "()" under string.Compare's default comparison. A null text
		/// gives false.
		/// </summary>
		public static bool Equal(string text)
		{
			return string.Compare(text, OperatorText) == 0;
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
