namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Represents if fully qualified names must be generated.
    /// </summary>
	public enum QualificationType
	{
		/// <summary>
		/// Only table will be generated.
		/// </summary>
		AppendTable = 0,

		/// <summary>
		/// Table and scheme will be generated.
		/// </summary>
		AppendSchema = 1,

		/// <summary>
		/// Table, database and scheme will be generated.
		/// </summary>
		AppendDatabase = 2,
	}
}
