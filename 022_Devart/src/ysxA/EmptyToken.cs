/*
 * Zero-width placeholder token fixed at one point, used for the missing name after a dot. Its
 * start and end are the same point, its text is empty and its type is zero.
 */
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using System;
using System.Drawing;

namespace ysxA
{
	internal class EmptyToken : IToken, ICodeToken
	{
		private Point position;

		private int realType;

		public Point End
		{
			get
			{
				return this.position;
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
				return this.position;
			}
		}

		public string Text
		{
			get
			{
				return string.Empty;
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
		/// ComplexIdentifierStateBase passes the start of the dot that caused the placeholder.
		/// </summary>
		public EmptyToken(Point position)
		{
			this.position = position;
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
