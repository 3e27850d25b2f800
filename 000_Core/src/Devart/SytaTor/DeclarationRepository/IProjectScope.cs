namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The scope of a project: the scopes of its scripts, by the script's moniker.</summary>
    public interface IProjectScope : IScriptScope
    {
        IScriptScope GetScriptScope(string scriptMoniker);
    }
}
