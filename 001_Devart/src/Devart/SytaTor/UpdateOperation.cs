namespace Devart.SytaTor
{
    /// <summary>
    /// Describes an operation to be performed when executing synchronization script.
    /// </summary>
    public enum UpdateOperation
    {
        /// <summary>
        /// The object will be dropped.
        /// </summary>
        Drop = 0x1,

        /// <summary>
        /// The object will be inserted into the target database from the source database.
        /// </summary>
        Insert = 0x2,

        /// <summary>
        /// The operation will be skipped.
        /// </summary>
        Skip = 0x4,

        /// <summary>
        /// The object will be updated in the target database using the source database object data.
        /// </summary>
        Update = 0x8
    }
}
