namespace Devart.SytaTor
{
    /// <summary>
    /// Specifies the kind of SQL clause
    /// </summary>
    public enum ClauseType
    {
        /// <summary>
        /// SELECT clause
        /// </summary>
        Select,
        /// <summary>
        /// INSERT clause
        /// </summary>
        Insert,
        /// <summary>
        /// UPDATE clause
        /// </summary>
        Update,
        /// <summary>
        /// DELETE clause
        /// </summary>
        Delete,
        /// <summary>
        /// ORDER BY clause
        /// </summary>
        OrderBy,
    }
}
