using Devart.SytaTor;

namespace Devart.SytaTor
{
    /// <summary>
    /// Represents a type of currently performed compare operation.
    /// </summary>
	public enum CompareOperationType
	{
        /// <summary>
        /// Compare operation. 
        /// </summary>
		Compare,

        /// <summary>
        /// Synchronize operation.
        /// </summary>
		Synchronize
	}
}
