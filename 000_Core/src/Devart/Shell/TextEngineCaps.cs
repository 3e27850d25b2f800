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
		HasOptionIgnoreCase = 8
	}
}
