namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IScriptVirtualOwner, as its callers use it.
    /// </summary>
    public interface IScriptVirtualOwner
    {
    }
}
