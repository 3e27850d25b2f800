/*
 * Mutable struct for one token position; Reset empties Text, clears IsDirty, sets Kind to Plain
 * and every index and offset to -1.
 */
using System;

namespace VelneNo.Editor
{
	internal struct ParseState
	{
		public void Reset()
		{
			Text = string.Empty;
			IsDirty = false;
			Index = -1;
			Kind = TokenKind.Plain;
			StartOffset = -1;
			EndOffset = -1;
			ColumnIndex = -1;
			LineIndex = -1;
		}

		public string Text;
		public bool IsDirty;
		public short Index;
		public TokenKind Kind;
		public int StartOffset;
		public int EndOffset;
		public int LineIndex;
		public int ColumnIndex;
	}
}
