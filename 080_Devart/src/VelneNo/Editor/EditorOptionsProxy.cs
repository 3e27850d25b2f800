/*
 * Mirrors a set of editor options (tab stops, a mark flag, separators, line wrapping, newline text
 * and bookmarks) either in local fields or in an attached IEditorSettings. Each getter reads the
 * attached settings when present and the local field otherwise. Each setter always stores locally
 * and also forwards the value when attached. Pull copies the attached values into the fields, and
 * Attach switches the target and pushes the fields into it.
 */
namespace VelneNo.Editor
{
	internal class EditorOptionsProxy
	{
		private IEditorSettings settings;
		private int[] tabStops = new int[] {Defaults.DefaultTabSize};
		private bool showMarks;

		private string[] bookmarks = new string[0];
		private string separators = Defaults.PunctuationChars;
		private string newLine = "\r\n";
		private bool wrapLines;

		public EditorOptionsProxy()
		{
		}

		public EditorOptionsProxy(IEditorSettings settings) : this()
		{
			this.settings = settings;
		}

		public virtual void Pull()
		{
			if (settings == null)
				return;
			tabStops = this.GetTabStops();
			showMarks = this.GetShowMarks();
			separators = this.GetSeparators();
			wrapLines = this.GetWrapLines();
			newLine = this.GetNewLine();
			bookmarks = this.GetBookmarks();
		}

		public virtual void Attach(IEditorSettings target)
		{
			// The target is assigned before the setters run, so each setter forwards its value.
			// With a null target the setters only rewrite the local fields.
			settings = target;
			this.SetTabStops(tabStops);
			this.SetShowMarks(showMarks);
			this.SetSeparators(separators);
			this.SetWrapLines(wrapLines);
			this.SetNewLine(newLine);
			this.SetBookmarks(bookmarks);
		}

		public int[] GetTabStops()
		{
			if (settings == null)
				return tabStops;
			return settings.rk();
		}

		public void SetTabStops(int[] value)
		{
			tabStops = value;
			if (settings != null)
				settings.rl(value);
		}

		public bool GetShowMarks()
		{
			if (settings == null)
				return showMarks;
			return settings.rm();
		}

		public void SetShowMarks(bool value)
		{
			showMarks = value;
			if (settings != null)
				settings.rn(value);
		}

		public string GetSeparators()
		{
			if (settings == null)
				return separators;
			return settings.r6();
		}

		public void SetSeparators(string value)
		{
			separators = value;
			if (settings != null)
				settings.r7(value);
		}

		public string[] GetBookmarks()
		{
			if (settings != null)
			{
				// The array is sized from Count and filled by index through p4, so each call
				// returns a new array.
				string[] result = new string[settings.Count];
				for (int index = 0; index < settings.Count; index++)
					result[index] = settings.p4(index);
				return result;
			}

			return bookmarks;
		}

		public void SetBookmarks(string[] value)
		{
			bookmarks = value;
			if (settings != null)
			{
				// The call to p6, then one p5 per bookmark, run between BeginEditDefault and
				// EndEdit. The finally block runs EndEdit even if one of those calls throws.
				settings.BeginEditDefault();
				try
				{
					settings.p6();
					foreach (string bookmark in value)
						settings.p5(bookmark);
				}
				finally
				{
					settings.EndEdit();
				}
			}
		}

		public string GetNewLine()
		{
			if (settings == null)
				return newLine;
			return settings.q5();
		}

		public void SetNewLine(string value)
		{
			newLine = value;
			if (settings != null)
				settings.q6(value);
		}

		public bool GetWrapLines()
		{
			if (settings == null)
				return wrapLines;
			return settings.qp();
		}

		public void SetWrapLines(bool value)
		{
			wrapLines = value;
			if (settings != null)
				settings.qq(value);
		}
	}
}
