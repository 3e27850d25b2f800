/*
 * Finds a database declaration by name, scanning the scopes in list order and returning the first
 * match, or null.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using System.Runtime.CompilerServices;

namespace DeclarationSearch
{
    internal class DeclarationNameSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private string name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeclarationNameSearchStrategy(string name)
        {
            this.name = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDeclaration Search(System.Collections.Generic.IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            if (scopes.Count > 0)
            {
                foreach (IScope current in scopes)
                {
                    // Only declarations of the Database kind are compared, and a scope that
                    // returns null for them is skipped.
                    System.Collections.Generic.IList<IDeclaration> source = current.GetDeclarations(DeclarationType.Database);
                    if (source != null)
                    {
                        foreach (IDeclaration current2 in source)
                        {
                            // Case-insensitive invariant-culture comparison, so "Sales" matches
                            // "SALES"; the first match ends the whole search.
                            if (string.Equals(current2.Name, name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return current2;
                            }
                        }
                    }
                }
            }

            // Reached for an empty scope list or when no scope holds a matching name.
            return null;
        }
    }
}
