/*
 * Turns a completion item into text, either with generation settings or as a plain name.
 */
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  public interface ICompletionTextGenerator
  {
    CompletionResult Generate(ICompletionItem item, GenerationSettings settings);

    string GenerateSimpleName(ICompletionItem item);
  }
}
