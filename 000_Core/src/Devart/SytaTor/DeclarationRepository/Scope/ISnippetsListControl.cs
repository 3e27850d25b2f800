namespace Devart.SytaTor.DeclarationRepository.Scope
{
    /// <summary>
    /// The code completion engine's ISnippetsListControl, as its callers use it.
    /// </summary>
    public interface ISnippetsListControl
    {
    }
}
