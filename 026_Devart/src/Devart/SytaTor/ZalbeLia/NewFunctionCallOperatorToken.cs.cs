/*
 * Defines a token with no place in the source that marks a call's parentheses. Its text is always
 * "()", and its start, end, span and type are empty or zero.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents "()" in language tokens.
	/// This is not a real token.
	/// </summary>
	public class FunctionCallOperatorToken : IToken, ICodeToken
	{
		public static string OperatorText { get { return "()"; } }
		public Point End { get { return Point.Empty; } }
		public bool IsEof { get { return false; } }
		public bool IsHidden { get { return false; } }
		public int RealType { get; set; }
		public Point Start { get { return Point.Empty; } }
		public string Text { get { return OperatorText; } }
		public Devart.Shell.TextSpan TextSpan { get { return Devart.Shell.TextSpan.Empty; } }
		public int Type { get { return 0; } } // not supposed to be used
		/// <summary>
		/// Uses String.Compare, so the match is case-sensitive and culture-aware. Only text equal
		/// to "()" returns true.
		/// </summary>
		public static bool Equal(string text)
		{
			return String.Compare(text, OperatorText) == 0;
		}
		public bool IsKeyword { get { return false; } }
		public bool IsComplete { get { return true; } }
	}
}
