namespace Devart.Shell
{
	/// <summary>The kind of compare engine asked of the text compare service.</summary>
	public enum TextCompareEngineType
	{
		/// <summary>The built-in engine.</summary>
		Internal,
		/// <summary>An installed external merge tool; the built-in engine where none is installed.</summary>
		Native,
		/// <summary>A compare program run by a command line of the user's.</summary>
		CommandLine
	}
}
