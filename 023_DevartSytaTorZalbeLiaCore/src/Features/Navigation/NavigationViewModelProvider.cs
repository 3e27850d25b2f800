/*
 * Finds the declaration under the caret for quick-info contexts and turns a declaration into a
 * linked NavigationPath chain for the navigator. A declaration in a file or module gives a
 * three-link chain: a script root marker, the location moniker and the span start. A database
 * declaration walks up its parent chain, resolving references, and pushes one type/name pair per
 * level. The pairs are then popped under a server root and the connection, so the outermost parent
 * comes first. A subquery column is first mapped back to the column or alias inside the subquery,
 * and navigation restarts from there. Subclasses can change parent lookup and the per-level paths
 * through virtual hooks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Navigation
{
    public class NavigationViewModelProvider : IZalbeLiaViewModelProvider
    {
        private readonly QuickInfoDataProvider quickInfoDataProvider;
        protected readonly IZalbeLiaEnvironmentDescriptor environment;
        protected readonly DeclarationResolver resolver;

        public NavigationViewModelProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.environment = environment;
            quickInfoDataProvider = new QuickInfoDataProvider(container);
            // The cast requires the container to return the concrete DeclarationResolver, because
            // ExtractColumns and FindColumnOwner are called on it.
            resolver = (DeclarationResolver)container.Resolve<IDeclarationResolver>(environment);
        }

        public object GetViewModel(ContextProcessData contextData)
        {
            var context = contextData.Context;
            // Only a quick-info context whose prompt type is not None produces a model; any other
            // context returns null.
            if (context.SyntaxContext is IQuickInfoContext info && info.Type != QuickInfoPromptType.None)
            {
                var repositorySearchResult = quickInfoDataProvider.GetList(environment, info, context.CodeContext);
                // Only the first result is used. A null result list gives a null Declaration, but
                // IncompleteInfo is still passed on.
                var declaration = repositorySearchResult.Result?.FirstOrDefault();

                return new NavigationViewModel
                {
                    IncompleteInfo = repositorySearchResult.IncompleteInfo,
                    Declaration = declaration
                };
            }

            return null;
        }

        public NavigationPath BuildNavigationPath(IDeclaration declaration, Point position, bool toDeclaration)
        {
            if (declaration == null)
            {
                return null;
            }

            NavigationPath navigationPath = null;

            if (declaration.Location.Type == LocationType.File || declaration.Location.Type == LocationType.Module)
            {
                var fileLocation = declaration.Location as IScriptLocation;
                if (fileLocation != null)
                {
                    // When the declaration supports a NavigationSpan property, that span takes
                    // priority over the location span.
                    TextSpan span = declaration.Properties.IsPropertySupported("NavigationSpan")
                        ? declaration.Properties.GetProperty<TextSpan>("NavigationSpan")
                        : fileLocation.Span;
                    // A missing span returns null rather than a partial chain.
                    if (span == null)
                    {
                        return null;
                    }

                    navigationPath = new NavigationPath("NavigationRoot.ScriptDbObject")
                    {
                        NextPath = new NavigationPath(fileLocation.Moniker)
                    };

                    // The chain reads: script root marker, then file moniker, then span start
                    // position.
                    navigationPath.NextPath.NextPath = new NavigationPath(span.Start);
                }
            }
            else if (declaration.Location.Type == LocationType.Database)
            {
                // Location types other than file, module and database leave the path null.
                navigationPath = this.BuildNavigationPathToDbObject(declaration, position, toDeclaration);
            }

            return navigationPath;
        }

        private NavigationPath BuildNavigationPathToDbObject(IDeclaration declaration, Point position, bool toDeclaration)
        {
            // A column of a subquery is resolved to the matching column or alias inside the
            // subquery, and navigation restarts from it. If no match is found, the recursive call
            // receives null and returns null.
            var subquery = declaration.Parent as SubqueryReferenceDeclaration;
            if (subquery != null)
            {
                return this.BuildNavigationPath(this.FindSubqueryColumn(subquery, declaration.Name, this.environment.GetDefaultOwners(position)), position, toDeclaration);
            }

            IDataConnectionSupport connectionSupport = (declaration.Location as IServerLocation)?.Connection;
            if (connectionSupport == null)
            {
                return null;
            }

            Stack<NavigationPath> paths = new Stack<NavigationPath>();
            bool viaSynonym = false;
            // Walks from the declaration up to its outermost parent, collecting one path per
            // level. The paths go on a stack so that popping yields the outermost level first.
            while (true)
            {
                IDeclarationReference reference;
                // A reference is replaced by its final target. The exception is a synonym met as
                // the starting declaration: it is kept, so navigation lands on the synonym itself.
                // Once some level's parent was a synonym, viaSynonym stays true and all later
                // synonyms are resolved.
                if ((reference = declaration as IDeclarationReference) != null && (declaration.Type != DeclarationType.Synonym || viaSynonym))
                {
                    declaration = FindReferencedObjectDeclaration(reference);
                }

                // A level whose path is null is skipped, but the walk continues upward.
                NavigationPath path = toDeclaration ? this.GetPathToDeclaration(declaration) : this.GetPathToDefinition(declaration);
                if (path != null)
                {
                    paths.Push(path);
                }

                // The walk stops at the first null parent returned by the overridable hook.
                IDeclaration parent = this.GetDeclarationParent(declaration, position);
                if (parent == null)
                {
                    break;
                }

                if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Synonym)
                {
                    viaSynonym = true;
                }

                declaration = parent;
            }

            // Database chain: root marker, then the connection (the navigator takes it as is), then one object path
            // per level.
            NavigationPath root = new NavigationPath("NavigationRoot.ServerDbObject")
            {
                NextPath = new NavigationPath(connectionSupport)
            };
            NavigationPath current = root.NextPath;
            // Each popped path has two links, type then name, so current advances two steps to the
            // name link. For example, column C inside T gives: root, connection, T's type, T, C's
            // type, C.
            while (paths.Count > 0)
            {
                current.NextPath = paths.Pop();
                current = current.NextPath.NextPath;
            }

            return root;
        }

        /// <summary>
        /// The default lookup ignores position; overrides can use it.
        /// </summary>
        protected virtual IDeclaration GetDeclarationParent(IDeclaration declaration, Point position)
        {
            return declaration.Parent;
        }

        /// <summary>
        /// Searches by exact, case-sensitive name. If ExtractColumns reports failure, a matching
        /// column alias and then the scope's references are tried first. Any columns it produced
        /// are then searched.
        /// </summary>
        private IDeclaration FindSubqueryColumn(SubqueryReferenceDeclaration subquery, string columnName, IDefaultNameMap defaultOwners)
        {
            ScriptScope scope = (ScriptScope)subquery.ReferencedScope;
            IList<IDeclaration> columns;
            if (!this.resolver.ExtractColumns(scope, defaultOwners, null, out columns))
            {
                // The casts assume that the referenced scope is a Scope and that its alias
                // declarations are Declarations.
                foreach (ReferenceDeclaration alias in ((Scope)scope).GetDeclarations(DeclarationType.ColumnAlias))
                {
                    if (((Declaration)alias).Name == columnName)
                    {
                        return alias;
                    }
                }

                var found = this.FindColumnInReferences(scope, columnName, defaultOwners, columns);
                if (found != null)
                {
                    return found;
                }
            }

            if (columns != null)
            {
                foreach (IDeclaration column in columns)
                {
                    if (column.Name == columnName)
                    {
                        return column;
                    }
                }
            }

            return null;
        }

        private IDeclaration FindColumnInReferences(ScriptScope scope, string columnName, IDefaultNameMap defaultOwners, IList<IDeclaration> columns)
        {
            // Returns the first column reference whose last name part matches and that has a
            // TextSpan property. A MultiColumn reference is resolved to its owner instead: a
            // subquery owner recurses, and any other owner has its columns searched.
            foreach (IDeclarationReference reference in scope.DeclarationReferences)
            {
                if (reference.ReferenceNames != null)
                {
                    // Last() takes the final name part, so a qualified name a.b.c is compared as
                    // c.
                    string lastName = reference.ReferenceNames.Last();
                    if (reference.ReferencedType == DeclarationType.Column && lastName == columnName && reference.Properties != null &&
                        reference.Properties.IsPropertySupported("TextSpan"))
                    {
                        return reference;
                    }

                    if (reference.Type == DeclarationType.MultiColumn)
                    {
                        IDeclaration owner = this.resolver.FindColumnOwner(scope, reference.ReferenceNames, defaultOwners, null, true);
                        if (owner != null)
                        {
                            if (owner is SubqueryReferenceDeclaration subquery)
                            {
                                return this.FindSubqueryColumn(subquery, columnName, defaultOwners);
                            }

                            if (owner is IDeclarationReference ownerReference)
                            {
                                owner = FindReferencedObjectDeclaration(ownerReference);
                            }

                            if (owner is CompositeDeclaration composite)
                            {
                                // For a composite owner, its column members replace the caller's
                                // list; for any other owner, the caller's columns are searched.
                                columns = composite.Members.GetMembersOfType(DeclarationType.Column);
                            }

                            foreach (IDeclaration column in columns)
                            {
                                if (column.Name == columnName)
                                {
                                    return column;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Follows the reference chain until the target is not a reference. For example, A to B to
        /// table T returns T, while A with a null target returns A.
        /// </summary>
        private static IDeclaration FindReferencedObjectDeclaration(IDeclarationReference declaration)
        {
            var reference = declaration.ReferencedDeclaration as IDeclarationReference;
            if (reference != null)
            {
                return FindReferencedObjectDeclaration(reference);
            }

            return declaration.ReferencedDeclaration ?? declaration;
        }

        /// <summary>
        /// Both this hook and the declaration hook default to the same type/name path; overrides
        /// can make definition and declaration navigation differ.
        /// </summary>
        protected virtual NavigationPath GetPathToDefinition(IDeclaration declaration)
        {
            return this.GetPathToObject(declaration);
        }

        protected virtual NavigationPath GetPathToDeclaration(IDeclaration declaration)
        {
            return this.GetPathToObject(declaration);
        }

        protected NavigationPath GetPathToObject(IDeclaration declaration)
        {
            return this.GetPathToObject(declaration.Name, DeclarationType.ToDbObjectConstant(declaration.Type));
        }

        /// <summary>
        /// Builds a two-link path: the database object type string, then the name.
        /// </summary>
        protected NavigationPath GetPathToObject(string name, string dbObjectType)
        {
            return new NavigationPath(dbObjectType)
            {
                NextPath = new NavigationPath(name)
            };
        }
    }
}
