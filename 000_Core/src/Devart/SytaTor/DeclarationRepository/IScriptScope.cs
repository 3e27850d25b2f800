namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IScriptScope, as its callers use it.
    /// </summary>
    public interface IScriptScope
    {
    }
}
