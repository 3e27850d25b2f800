namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The scope of a project: the scopes of its scripts, by the script's moniker.</summary>
    public interface IProjectScope : IScriptScope
    {
        IScriptScope GetScriptScope(string scriptMoniker);

        /// <summary>The moniker of the project's active script (022's owners search starts in it).</summary>
        string ActiveScriptMoniker { get; }
    }
}
