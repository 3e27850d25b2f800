namespace Devart.SytaTor.DeclarationRepository
{
    public static class DeclarationResolverExtensions
    {
        /// <summary>Resolves the declaration against the default owners, unforced and without noting what is not loaded.</summary>
        public static bool Resolve(this IDeclarationResolver resolver, IDeclaration declaration, IDefaultNameMap defaultOwners)
        {
            return resolver.Resolve(declaration, defaultOwners, false, null);
        }
    }
}
