using System.Runtime.InteropServices;

namespace Devart.Shell
{
	/// <summary>An engine that compares two texts.</summary>
	[Guid("7D7C2A4B-1F7E-4C4D-9C8A-3E1B5A2F6D10")]
	public interface ITextCompareEngine
	{
		string Id { get; }

		string Name { get; }

		TextEngineCaps Capabilities { get; }

		bool SymbolPrecision { get; set; }

		ITextCompareResults CompareTexts(string sourceText, string targetText);

		ITextCompareControl CreateCompareControl();

		void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2);
	}
}
