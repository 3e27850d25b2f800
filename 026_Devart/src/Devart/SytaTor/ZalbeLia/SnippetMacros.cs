/*
 * Describes one macro occurrence as an id plus a character range. Start changes only through Move
 * and Length through its setter, which is how SnippetGenerator shifts ranges while it rewrites
 * text. SnippetGenerateResult bundles the final text, the caret offset and the remaining ranges.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
	public class SnippetMacros
	{
		#region Fields

		private string id;
		private int start;
		private int length;
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
public SnippetMacros(string id, int start, int length)
		{
			this.id = id;
			this.start = start;
			this.length = length;
		}

		#region Properties

		public string Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return id; }
		}

		public int Start
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return start; }
		}

		public int Length
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return length; }
			[MethodImpl(MethodImplOptions.NoInlining)]
set { length = value; }
		}

		/// <summary>
		/// Exclusive end: a start of 10 and a length of 3 give 13.
		/// </summary>
		public int End
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return start + length; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Relative shift; a negative offset moves the range left, and Length is unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
public void Move(int offset)
		{
			start += offset;
		}

		#endregion
	}

	#region SnippetGenerateResult

	public class SnippetGenerateResult
	{
		#region Fields

		private string text;
		private int cursorOffset;
		private List<SnippetMacros> macrosList;
		#endregion

		#region .ctor

		[MethodImpl(MethodImplOptions.NoInlining)]
public SnippetGenerateResult(string text, int cursorOffset, List<SnippetMacros> macroses)
		{
			this.text = text;
			this.cursorOffset = cursorOffset;
			// The list reference is kept as passed, so later changes to that list show through
			// Macroses.
			this.macrosList = macroses;
		}

		#endregion

		#region Properties

		public string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return text; }
		}

		public int CursorOffset
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return cursorOffset; }
		}

		public List<SnippetMacros> Macroses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return macrosList; }
		}

		#endregion
	}
	#endregion
}
