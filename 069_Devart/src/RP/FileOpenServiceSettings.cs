using System;

namespace RP {
    /// <summary>
    /// Defines parameters for file association.
    /// </summary>
    internal sealed class FileOpenServiceSettings
	{
		#region Constructors - General

		/// <summary>
		/// Initializes a new instance of the <see cref="FileOpenServiceSettings"/> class.
		/// </summary>
		/// <param name="shellEvent">The shell event.</param>
		/// <param name="command">Command name.</param>
		/// <param name="fileExtension">File extensions.</param>
		/// <param name="orthographicalView">Orthographical view.</param>
		/// <param name="position">Position in the window menu.</param>
		/// <param name="structuralRepresentation">Structural representation of file.</param>
		/// <param name="width">Base width.</param>
		/// <param name="isPublic">Whether the setting is public.</param>
		public FileOpenServiceSettings(Devart.Shell.CommandBarControlType shellEvent, string command, string fileExtension, string orthographicalView, int position, string structuralRepresentation, int width, bool isPublic) {
			// Values are stored as given, with no validation; null strings and negative position
			// or width are accepted.
			ShellEvent = shellEvent;
			Command = command;
			FileExtension = fileExtension;
			OrthographicalView = orthographicalView;
			// Position is the slot in the window menu.
			Position = position;
			StructuralRepresentation = structuralRepresentation;
			// Width is the base width.
			Width = width;
			IsPublic = isPublic;
		}

		#endregion

		#region Public Properties

        /// <summary>
        /// Gets or sets the shell event.
        /// </summary>
        /// <value>The shell event.</value>
        public Devart.Shell.CommandBarControlType ShellEvent { get; set; }

		/// <summary>
		/// Gets or sets command name.
		/// </summary>
		/// <value>Command name.</value>
		public String Command { get; set; }

		/// <summary>
		/// Gets or sets file extensions.
		/// </summary>
		/// <value>File extensions.</value>
		public string FileExtension { get; set; }

		/// <summary>
		/// Gets or sets orthographical view.
		/// </summary>
		/// <value>Orthographical view.</value>
		public string OrthographicalView { get; set; }

		/// <summary>
		/// Gets or sets position in the window menu.
		/// </summary>
		/// <value>Position in the window menu.</value>
		public int Position { get; set; }

		/// <summary>
		/// Gets or sets structural representation of file.
		/// </summary>
		/// <value>Structural representation of file.</value>
		public string StructuralRepresentation { get; set; }

		/// <summary>
		/// Gets or sets base width.
		/// </summary>
		/// <value>Base width.</value>
		public int Width { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the setting is public.
        /// </summary>
        /// <value>True if the setting is public.</value>
        public bool IsPublic { get; set; }

		#endregion
    }

}
