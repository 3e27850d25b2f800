using System;

namespace Devart.Shell
{
	/// <summary>What a text compare engine can do.</summary>
	[Flags]
	public enum TextEngineCaps
	{
		None = 0,
		CanProcessLines = 1,
		Windowed = 2,
		CanProcessSymbols = 4,
		HasOptionIgnoreCase = 8,
		/// <summary>Runs an outside compare program by a command line of the user's.</summary>
		CommandLine = 16,
		/// <summary>Opens a file or URL given by path (an external merge tool).</summary>
		AcceptUrl = 32,
		/// <summary>Takes the source control's compare options (an external merge tool).</summary>
		ApplySourceSafeOptions = 64
	}
}
