using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
	/// <summary>
	/// The text compare service (042's CompareService, given by TextComparerModule): the compare
	/// views of a language and the compare engines.
	/// </summary>
	[Guid("3B9E6C1F-0A4D-4E57-8B21-6C5F2D7E9A14")]
	public interface ITextCompareService
	{
		/// <summary>The view of the engine of that id (null: the default engine) for the language of that id (Guid.Empty: none).</summary>
		ITextCompareControl CreateControl(string engineId, Guid languageId);

		ITextCompareControl CreateControlForPath(string engineId);

		ITextCompareEngine[] GetEngines();

		ITextCompareEngine GetEngine(TextCompareEngineType type);
	}
}
