namespace Devart.SytaTor
{
    /// <summary>
    /// Describes synchronization output possibilities.
    /// </summary>
    public enum SynchronizeType
    {
        /// <summary>
        /// Synchronization scripts are applied directly to the target database.
        /// </summary>
        ExportToDatabase = 0,

        /// <summary>
        /// Synchronization scripts are written to a file.
        /// </summary>
        ExportToFile = 1,

        /// <summary>
        /// Synchronization scripts are opened in a new document window of SQL editor.
        /// </summary>
        ExportToEditor = 2
    }
}
