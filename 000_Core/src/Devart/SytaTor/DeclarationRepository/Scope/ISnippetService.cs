namespace Devart.SytaTor.DeclarationRepository.Scope
{
    /// <summary>
    /// The code completion engine's ISnippetService, as its callers use it.
    /// </summary>
    public interface ISnippetService
    {
    }
}
