/*
 * Holds one item on a save list: the target object, its SaveOptions, a label, and public state
 * flags that callers set directly.
 */
namespace SaveEntries
{
	using System;
	using Devart.Shell;
	internal sealed class SaveEntry
	{
		public Object Target;
		public SaveOptions Options;
		public String Label;
		public Boolean IsMarked;
		public Boolean IsPinned;
		public Boolean IsLoaded;
		public Boolean IsHidden;
		public Boolean IsReadOnly;
		public Boolean IsModified;

		public SaveEntry(Object target, SaveOptions options, String label)
		{
			this.Target = target;
			this.Options = options;
			this.Label = label;
		}

		/// <summary>
		/// A target that is not an IDocument is cast to IProject, so a target of any other type
		/// makes this throw InvalidCastException.
		/// </summary>
		public override String ToString()
		{
			if (this.Target is IDocument)
			{
				return ((IDocument)this.Target).Name;
			}
			else
			{
				return ((IProject)this.Target).Name;
			}
		}
	}
}
