/*
 * Data carriers for snippet expansion. SnippetMacros is one macro occurrence, given as a start and
 * a length. SnippetGenerateResult holds the expanded text, the caret offset and the occurrences
 * still left in it.
 */
using System.Collections.Generic;

using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {
	public class SnippetMacros {
		private string id;
		private int start;
		private int length;

		public SnippetMacros(string id, int start, int length) {
			this.id = id;
			this.start = start;
			this.length = length;
		}

		public string Id {
			get { return id; }
		}

		public int Start {
			get { return start; }
		}

		public int Length {
			get { return length; }
			set { length = value; }
		}

		/// <summary>
		/// Exclusive end. For example, a start of 10 with a length of 4 gives 14.
		/// </summary>
		public int End {
			get { return start + length; }
		}

		/// <summary>
		/// Shifts only the start, so End moves by the same amount and Length is kept.
		/// </summary>
		public void Move(int offset) {
			start += offset;
		}
	}

	public class SnippetGenerateResult {
		private string text;
		private int cursorOffset;
		private List<SnippetMacros> macrosList;

		public SnippetGenerateResult(string text, int cursorOffset, List<SnippetMacros> macroses) {
			this.text = text;
			this.cursorOffset = cursorOffset;
			this.macrosList = macroses;
		}

		public string Text {
			get { return text; }
		}

		public int CursorOffset {
			get { return cursorOffset; }
		}

		public List<SnippetMacros> Macroses {
			get { return macrosList; }
		}
	}
}
