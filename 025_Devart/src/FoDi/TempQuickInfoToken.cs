/*
 * Zero-width placeholder token at a single point: Start and End both return the given point, Text
 * is empty, Type is 0 and the span is empty, while RealType can be set freely.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace FoDi
{
	internal class TempQuickInfoToken : IToken, ICodeToken
	{
		#region Fields

		Point m_end;
		int m_realType;

		#endregion

		public TempQuickInfoToken(Point start)
		{
			m_end = start;
		}

		public Point End
		{
			get { return m_end; }
		}

		public bool IsEof
		{
			get { return false; }
		}

		public bool IsHidden
		{
			get { return false; }
		}

		public int RealType
		{
			get
			{
				return m_realType;
			}
			set
			{
				m_realType = value;
			}
		}

		public Point Start
		{
			// Returns the end point, so the token has no width.
			get { return m_end; }
		}

		public string Text
		{
			get { return String.Empty; }
		}

		public Devart.Shell.TextSpan TextSpan
		{
			get { return Devart.Shell.TextSpan.Empty; }
		}

		public int Type
		{
			// Fixed at 0 regardless of RealType.
			get { return 0; }
		}
        
        public bool IsSpecial
        {
            get { return false; }
        }
        
        public bool IsComplete
        {
            get { return true; }
        }
    }
}
