namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A source of one scope's declarations, which the repository adds under a moniker (AddScope); the completion
    /// service takes its dialect's built-in declarations from the provider container's "BuiltInScopeProvider".
    /// </summary>
    public interface IScopeProvider
    {
        /// <summary>The scope of declarations that this provider gives for the moniker.</summary>
        IScope GetScope(string moniker);
    }
}
