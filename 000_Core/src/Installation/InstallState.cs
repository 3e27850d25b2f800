namespace Installation
{
	/// <summary>
	/// The install state of an extension as the host IDE's extension manager reports it; the
	/// add-in's ExtensionInfo reads it by reflection and the error report prints it. No file names
	/// a value, so none is given here: a state prints as its number.
	/// </summary>
	public enum InstallState
	{
	}
}
