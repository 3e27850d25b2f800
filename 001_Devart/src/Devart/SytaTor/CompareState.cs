namespace Devart.SytaTor
{
    /// <summary>
    /// Represents all possible states of compared objects.
    /// </summary>
    public enum CompareState
    {
        /// <summary>
        /// The object state is unknown.<br></br>
        /// Initial state. 
        /// </summary>
        Unknown,

        /// <summary>
        /// The object exists in the target database only.
        /// </summary>
        InTarget,

        /// <summary>
        /// The object exists in the source database only.
        /// </summary>
        InSource,

        /// <summary>
        /// The object is the same in the target and the source databases.
        /// </summary>
        Equal,

        /// <summary>
        /// The object exists in the target and the source databases, but has different data.<br></br>
        /// The object can be updated in the target database using source database object data.
        /// </summary>
        Different,

        /// <summary>
        /// The object doesn't exist in one of the databases. 
        /// It can't be updated.
        /// </summary>
        Inconsistent,
        /// <summary>
        /// The states below carry no description; their meaning is not stated here.
        /// </summary>
        SupportedInTargetOnly,
        ConflictSource,
        ConflictTarget
    }
}
