namespace Devart.Shell
{
	/// <summary>
	/// A file extension of a document type with its priority.
	/// </summary>
	internal sealed class DocumentExtension
	{
		private string extension;
		private int priority;

		/// <summary>
		/// The extension and priority are fixed at construction because both setters are private.
		/// </summary>
		public DocumentExtension(string extension, int priority)
		{
			Extension = extension;
			Priority = priority;
		}

		public string Extension
		{
			get { return extension; }
			private set { extension = value; }
		}

		/// <summary>
		/// Priority has no range check; any int, including negatives, is stored as given.
		/// </summary>
		public int Priority
		{
			get { return priority; }
			private set { priority = value; }
		}
	}
}
