/*
 * Mirrors two editor flags, holding them in fields while detached and reading and writing a
 * TextEditor once attached; Refresh copies the live values back and Attach pushes the stored ones
 * onto a new editor.
 */
namespace VelneNo.Editor
{
	internal class FlagBinder
	{
		private TextEditor editor;

		private bool columnMode;

		private bool locked;

		public FlagBinder()
		{
		}

		public FlagBinder(TextEditor editor)
			: this()
		{
			this.editor = editor;
		}

		public virtual void Refresh()
		{
			if (editor != null)
			{
				columnMode = this.ColumnMode();
				locked = this.Locked();
			}
		}

		public virtual void Attach(TextEditor editor)
		{
			// The editor is stored before the setters so they forward to it; Attach(null) detaches
			// and keeps the stored flags.
			this.editor = editor;
			this.SetColumnMode(columnMode);
			this.SetLocked(locked);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool ColumnMode()
		{
			if (editor == null)
			{
				return columnMode;
			}
			return editor.IsColumnMode();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetColumnMode(bool value)
		{
			columnMode = value;
			if (editor != null)
			{
				editor.SetColumnMode(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Locked()
		{
			if (editor == null)
			{
				return locked;
			}
			// The stored flag is read from and written to the editor's word-wrap setting.
			return editor.IsWordWrap();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetLocked(bool value)
		{
			locked = value;
			if (editor != null)
			{
				editor.SetWordWrap(value);
			}
		}
	}
}
