namespace Devart.SytaTor.UI.Hierarchy
{
    /// <summary>
    /// The NodeObjectState enum.
    /// </summary>
    public enum NodeObjectState
    {
        /// <summary>
        /// Unknown object.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Current object.
        /// </summary>
        Current = 1,

        /// <summary>
        /// New object.
        /// </summary>
        New = 2,

        /// <summary>
        /// Changed object.
        /// </summary>
        Changed = 3
    }
}
