namespace Devart.SytaTor.Projects
{
    /// <summary>
	/// Represents info about file parsed event
	/// </summary>
	public delegate void FileParsedEventHandler(object sender, FileParsedEventArgs e);

    #region FileOutputController

    /// <summary>
    /// Specifies the ways of output
    /// of creation batchs as files
    /// </summary>
    public enum OutputType
    {
        /// <summary>
        /// As single file
        /// </summary>
        SingleFile,
        /// <summary>
        /// As files with structure of folders(base folder/folders by schema/file with create statements)
        /// </summary>
        BatchKeepFolders,
        /// <summary>
        /// As files in one folder
        /// </summary>
        BatchOneFolder,
        /// <summary>
        /// As files in one folder only (without main output file)
        /// </summary>
        BatchOnly,
    }

    #endregion

}
