namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents item insertion mode.
	/// </summary>
	public enum InsertItemMode
	{
		/// <summary>Manual.</summary>
		Manual = 0,

		/// <summary>Complete word.</summary>
		CompleteWord = 1,

		/// <summary>Character typing.</summary>
		CharTyping = 2,

		/// <summary>Tab.</summary>
		Tab = 3
	}
}
