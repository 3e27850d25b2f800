/*
 * A completion item that carries the declaration behind it.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Interfaces
{
	public interface IDeclarationCompletionItem
	{
		IDeclaration Declaration { get; }
	}
}
