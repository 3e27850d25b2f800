/*
 * Synthetic token that stands for a call's parentheses inside a collected identifier. It has no
 * position, a zero type and the fixed text "()", so state code recognises it by its class rather
 * than its type.
 */
using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
	public class FunctionCallOperatorToken : IToken, ICodeToken
	{
		private int realType;

		public static string OperatorText
		{
			get
			{
				return "()";
			}
		}

		public Point End
		{
			get
			{
				return Point.Empty;
			}
		}

		public bool IsEof
		{
			get
			{
				return false;
			}
		}

		public bool IsHidden
		{
			get
			{
				return false;
			}
		}

		public int RealType
		{
			get
			{
				return this.realType;
			}
			set
			{
				this.realType = value;
			}
		}

		public Point Start
		{
			get
			{
				return Point.Empty;
			}
		}

		public string Text
		{
			get
			{
				return FunctionCallOperatorToken.OperatorText;
			}
		}

		public TextSpan TextSpan
		{
			get
			{
				return TextSpan.Empty;
			}
		}

		public int Type
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns true only when the text compares equal to "()". A null text compares lower and
		/// gives false.
		/// </summary>
		public static bool Equal(string text)
		{
			return string.Compare(text, FunctionCallOperatorToken.OperatorText) == 0;
		}

		public bool IsKeyword
		{
			get
			{
				return false;
			}
		}

		public bool IsComplete
		{
			get
			{
				return true;
			}
		}
	}
}
