using System.Collections.Generic;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart;

namespace DeclarationSearch
{
    /// <summary>
    /// Declaration's references search strategy implementation.
    /// </summary>
    internal class ReferenceSearchStrategy : IDeclarationSearchStrategy<IList<IReference>>
    {
        #region .ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceSearchStrategy"/> class.
        /// </summary>
        /// <param name="declaration"><see cref="IDeclaration"/> to search for.</param>
        /// <param name="resolver">Declaration resolver.</param>
        public ReferenceSearchStrategy(IDeclaration declaration, IDeclarationResolver resolver)
        {
            Guard.ArgumentNotNull(declaration, "declaration");
            Guard.ArgumentNotNull(resolver, "resolver");

            _decl = declaration;
            _resolver = resolver;
        }
        #endregion

        #region Implementation of IDeclarationSearchStrategy
        /// <summary>
        /// Declaration's references search strategy implementation.
        /// </summary>
        /// <param name="scopes">List of <see cref="IScope"/> elements.</param>
        /// <param name="storage">Incompletes storage.</param>
        /// <returns>List of found references.</returns>
        public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage storage)
        {
            // Only script declarations have a start point; any other declaration gives the invalid
            // point, so every scope is searched as a whole.
            var start = _decl.Location != null && _decl.Location.Type == LocationType.Script ? ((IScriptLocation)_decl.Location).Span.Start : PointExtensions.InvalidPoint;

            var result = new List<IReference>();
            for (int i = 0; i < scopes.Count; i++)
            {
                // For a script declaration, the search starts from the scope that holds its start
                // point, not from the whole given scope.
                IScope curScope = start.IsInvalidPoint() ? scopes[i] : OwnersBasedSearchStrategy.FindScope(scopes[i], start);
                // Climbs to the outermost enclosing query scope, so references in outer SELECT
                // parts of the same statement are found too.
                curScope = GetUpperLevelSelectScope(curScope);

                // Scopes that are not script scopes yield no references.
                var scriptScope = curScope as IScriptScope;
                if (scriptScope != null)
                {
                    FindReferences(result, scriptScope, storage);
                }
            }

            return result;
        }
        #endregion
        
        #region Helpers
        /// <summary>
        /// If the specified <see cref="IScope"/> contains SELECT statement
        /// we should start references searching from an upper-lay
        /// SELECT statement.
        /// </summary>
        /// <param name="curScope">Specified <see cref="IScope"/>.</param>
        /// <returns>Upper-layed select scope</returns>
        private IScope GetUpperLevelSelectScope(IScope curScope)
        {
            var scriptScope = curScope as IScriptScope;
            // The climb stops at the first parent that is not a query statement, or at the root.
            while (scriptScope != null && scriptScope.ParentScope != null)
            {
                if (OwnersBasedSearchStrategy.IsQueryStatement(scriptScope.ParentScope))
                    scriptScope = scriptScope.ParentScope;
                else
                    break;
            }
            return scriptScope;
        }

        /// <summary>
        /// Filters the specified scope for references and puts them into result list.
        /// </summary>
        /// <param name="result">Result list.</param>
        /// <param name="scope">Scope to check with.</param>
        /// <param name="storage">Incompletes storage.</param>
        private void FindReferences(List<IReference> result, IScriptScope scope, IIncompletesStorage storage)
        {
            if (scope != null && scope.References != null)
            {
                //Check declaration's references
                foreach (IReference reference in scope.References)
                {
                    // Resolve is run first, so the reference's Declaration is only read after it
                    // resolves; the false argument is passed on as given.
                    if (_resolver.Resolve(reference, false, storage) && IsTargetDeclaration(reference.Declaration))
                        result.Add(reference);
                }
            }

            //Check declaration's sub-scopes
            foreach (IScriptScope script in scope.Scopes)
            {
                FindReferences(result, script, storage);
            }             
        }

        private bool IsTargetDeclaration(IDeclaration decl)
        {
            // Matching is by reference identity, not by name.
            if (ReferenceEquals(decl, _decl))
                return true;

            // For a column alias, a column that points back to the alias also counts as one of its
            // references.
            if (_decl.Type == DeclarationType.ColumnAlias)
            {
                var column = decl as IDeclarationReference;
                return column != null && ReferenceEquals(column.ReferencedDeclaration, _decl);
            }
            return false;
        }
        #endregion

        private readonly IDeclaration    _decl;
        private readonly IDeclarationResolver _resolver;
    }
}
