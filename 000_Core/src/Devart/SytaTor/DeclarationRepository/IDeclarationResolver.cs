namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// Resolves what a declaration or a reference of a script names: the referenced declaration of an alias or a
    /// table source, the type of a typed declaration; what is not loaded yet is noted in the loader.
    /// </summary>
    public interface IDeclarationResolver
    {
        bool Resolve(IDeclaration declaration, IDefaultNameMap defaultOwners, bool force, IIncompletesStorage loader);

        bool Resolve(IReference reference, bool force, IIncompletesStorage loader);
    }
}
