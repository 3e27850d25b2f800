/*
 * A line item that reads and writes its text through a shared string list at its index instead of
 * storing it, and reallocates its style buffer to the line length on each change.
 */
using System;
using VelneNo.Editor.TextSource;
using Devart.Shell.Common;

namespace Devart.Shell.LanguageService
{
	internal class CustomStringItem : StringItem
	{
		#region Fields

		private StringListEx source;

		#endregion Fields

		#region Constructors

		public CustomStringItem(StringListEx source, int index)
			: base(null)
		{
			this.source = source;
			Index = index;
			// Sizes the buffer for the line that already exists.
			OnStringChanged();
		}

		#endregion Constructors

		#region Properties

		public override string String
		{
			get
			{
				return source[Index];
			}
			set
			{
				// Null assignments are ignored.
				if (value != null)
				{
					source[Index] = value;
					OnStringChanged();
				}
			}
		}

		private int index;
		public int Index
		{
			get { return index; }
			internal set { this.index = value; }
		}

		#endregion Properties

		protected override void OnStringChanged()
		{
			textData = new short[this.String.Length];
		}
	}
}
