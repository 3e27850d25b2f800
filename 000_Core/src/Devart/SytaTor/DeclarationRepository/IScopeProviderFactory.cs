namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The scope providers of a database provider's container, by name (the completion service asks for
    /// "BuiltInScopeProvider").
    /// </summary>
    public interface IScopeProviderFactory
    {
        IScopeProvider GetScopeProvider(string name);
    }
}
