/*
 * Finds the first database declaration whose name matches the given database name, ignoring case,
 * by scanning the scopes in list order.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
    public class UpdateScopeSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private readonly string _database;
        public UpdateScopeSearchStrategy(string database)
        {
            _database = database;
        }

        #region IDeclarationSearchStrategy<IDeclaration> Members

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            if (scopes.Count > 0)
            {
                foreach (var scope in scopes)
                {
                    // Scopes that return null for database declarations are skipped. An empty
                    // scope list or no match yields null.
                    var declarations = scope.GetDeclarations(DeclarationType.Database);
                    if (declarations != null)
                        foreach (var declaration in declarations)
                            if (string.Equals(declaration.Name, _database, StringComparison.InvariantCultureIgnoreCase))
                                return declaration;
                }
            }
            return null;
        }

        public IDeclaration FilterResults(IDeclaration list)
        {
            return list;
        }

        #endregion
    }
}
