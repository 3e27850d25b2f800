namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IProjectScopeProvider, as its callers use it.
    /// </summary>
    public interface IProjectScopeProvider
    {
    }
}
