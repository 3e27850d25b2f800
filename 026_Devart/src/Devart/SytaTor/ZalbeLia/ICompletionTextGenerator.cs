using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Handles completion menu insertion.
	/// </summary>
	public interface ICompletionTextGenerator
	{
		/// <summary>
		/// Creates CompletionResult.
		/// </summary>
		/// <param name="item">The completion item to insert.</param>
		/// <param name="settings">Generation settings.</param>
		/// <returns>An instance of CompletionResult class.</returns>
		CompletionResult Generate(ICompletionItem item, GenerationSettings settings);

		/// <summary>
		/// Generates simple text of the item.
		/// </summary>
		/// <param name="item">ICompletionItem.</param>
		/// <returns>string.</returns>
		string GenerateSimpleName(ICompletionItem item);
	}
}
