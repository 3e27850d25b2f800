namespace Devart.Shell
{
	/// <summary>
	/// A file dialog filter of a document type with its priority and usage.
	/// </summary>
	internal sealed class DocumentFilter
	{
		private string filter;
		private int priority;
		private FilterUsages usage;

		/// <summary>
		/// All three values are fixed at construction; a different filter or usage needs a new
		/// instance.
		/// </summary>
		public DocumentFilter(string filter, int priority, FilterUsages usage)
		{
			Filter = filter;
			Priority = priority;
			Usage = usage;
		}

		public string Filter
		{
			get { return filter; }
			private set { filter = value; }
		}

		/// <summary>
		/// AddFilter in DocumentTypeInfo uses this value to keep a type's filters in ascending
		/// order.
		/// </summary>
		public int Priority
		{
			get { return priority; }
			private set { priority = value; }
		}

		public FilterUsages Usage
		{
			get { return usage; }
			private set { usage = value; }
		}
	}
}
