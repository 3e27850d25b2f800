/*
 * Finds a script declaration and all its references, and checks whether a new name would collide.
 * FindAsync and both Find overloads first resolve a declaration, by position within a script
 * moniker or by a stored path. FindDeclaration then filters out declarations that cannot be
 * refactored. AsViewModel gathers reference locations through the repository and builds the view
 * model. Searches run against the declaration repository with parameters built from the shared
 * environment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Refactoring
{
    public sealed class RefactoringEngine : IRefactoringEngine
    {
        private readonly IIocContainer container;
        private readonly IDeclarationResolver declarationResolver;
        private readonly IDeclarationRepository declarationRepository;
        private readonly IZalbeLiaEnvironmentDescriptor environment;
        private readonly ISchemaObjectNameConverter nameConverter;

        public RefactoringEngine(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.container = container;
            this.environment = environment;
            // The resolver is resolved with the environment as its argument, while the repository
            // comes from ServiceManager rather than the container.
            declarationResolver = container.Resolve<IDeclarationResolver>(environment);
            declarationRepository = ServiceManager.GetService<IDeclarationRepository>();
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        public Task<RefactoringViewModel> FindAsync(Point position)
        {
            // Runs the whole search on a task started with Task.Factory.StartNew, using the
            // environment's active scope as the script moniker.
            return Task.Factory.StartNew(() => FindReferenceSync(position, environment.GetDefaultOwners(position), environment.ActiveScope));
        }

        public RefactoringViewModel Find(DeclarationPath path)
        {
            IDeclaration found = DeclarationByPathSearchStrategy.SearchPath(path).Result;
            // Default owners are taken at Point.Empty because a path carries no caret position.
            return this.FindDeclaration(found, environment.GetDefaultOwners(Point.Empty));
        }

        public RefactoringViewModel Find(Point position, string moniker)
        {
            IDefaultNameMap defaultNames = environment.GetDefaultOwners(position);
            return FindReferenceSync(position, defaultNames, moniker);
        }

        private RefactoringViewModel FindDeclaration(IDeclaration declaration, IDefaultNameMap defaultNames)
        {
            // Returns null for a missing declaration and for one that IsAvailableForRefactoring
            // rejects, so callers must handle a null view model.
            if (declaration == null || !IsAvailableForRefactoring(declaration))
            {
                return null;
            }
            return this.AsViewModel(declaration, defaultNames);
        }

        private RefactoringViewModel AsViewModel(IDeclaration declaration, IDefaultNameMap defaultNames)
        {
            // Only reference locations that are script locations are kept; other location types
            // are dropped.
            List<IScriptLocation> locations = GetReferences(declaration, defaultNames)
                .Select(f => f.Location)
                .OfType<IScriptLocation>()
                .ToList();
            // The declaration's own location goes first when it has a non-empty span. For example,
            // three script references give four locations, with the declaration at index 0. A
            // non-null but empty span passes IsAvailableForRefactoring yet is left out here.
            if (declaration.Location is IScriptLocation scriptLocation && !scriptLocation.Span.IsEmpty)
            {
                locations.Insert(0, scriptLocation);
            }
            return new RefactoringViewModel
            {
                Path = DeclarationByPathSearchStrategy.BuildPath(declaration, -1),
                FullName = declaration.GetFullName(null),
                IsVirtualOwner = declaration is ScriptVirtualOwner,
                Locations = locations
            };
        }

        public bool IsDuplicateDeclaration(DeclarationPath path, string newName)
        {
            SearchStrategyParameters parameters = new SearchStrategyParameters
            {
                ActiveScriptMoniker = this.environment.ActiveScope,
                Environment = this.environment
            };
            // Quotes are stripped from the new name before comparing, and only the script named by
            // the path's location is searched.
            DuplicatedDeclarationSearchStrategy strategy = new DuplicatedDeclarationSearchStrategy(nameConverter.ClearQuotes(newName), path, parameters);
            // Any non-null search result counts as a duplicate.
            return ServiceManager.GetService<IDeclarationRepository>().GetDeclarations(strategy, new List<string> { path.Location.Moniker }).Result != null;
        }

        private RefactoringViewModel FindReferenceSync(Point position, IDefaultNameMap defaultNames, string moniker)
        {
            IDeclaration declaration = this.FindDeclarationInfoSync(position, defaultNames, moniker);
            return this.FindDeclaration(declaration, defaultNames);
        }

        private IList<IReference> GetReferences(IDeclaration declaration, IDefaultNameMap defaultNames)
        {
            SearchStrategyParameters parameters = new SearchStrategyParameters
            {
                ActiveScriptMoniker = environment.ActiveScope,
                DefaultOwners = defaultNames,
                Environment = this.environment
            };
            var strategy = new global::Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search.ReferenceSearch(container, declaration, declarationResolver, parameters);
            // References are looked up only in the active scope, not in the script the declaration
            // came from.
            return declarationRepository.GetDeclarations(strategy, new List<string> { environment.ActiveScope }).Result;
        }

        private IDeclaration FindDeclarationInfoSync(Point position, IDefaultNameMap defaultNames, string moniker)
        {
            SearchStrategyParameters parameters = new SearchStrategyParameters
            {
                ActiveScriptMoniker = moniker,
                DefaultOwners = defaultNames,
                Environment = this.environment
            };
            DeclarationByPositionSearchStrategy strategy = new DeclarationByPositionSearchStrategy(position, true, declarationResolver, parameters);
            List<string> monikers = new List<string> { moniker };
            IRepositorySearchResult<IDeclaration> repositorySearchResult = declarationRepository.GetDeclarations(strategy, monikers);
            // The search's IncompleteInfo is handed to LoadUp before the result is returned.
            declarationRepository.LoadUp(repositorySearchResult.IncompleteInfo);
            return repositorySearchResult.Result;
        }

        private bool IsAvailableForRefactoring(IDeclaration declaration)
        {
            // Only script objects that are not built-in references qualify.
            if (!declaration.IsScriptObject() || declaration.IsBuiltInReference())
            {
                return false;
            }
            // The direct cast assumes every script object has an IScriptLocation; any other
            // location type throws InvalidCastException.
            IScriptLocation scriptLocation = (IScriptLocation)declaration.Location;
            if (scriptLocation.Span == null)
            {
                return false;
            }
            if (declaration is ScriptVirtualOwner scriptVirtualOwner)
            {
                // A virtual owner qualifies only when it is not invisible.
                return !scriptVirtualOwner.Invisible;
            }
            return true;
        }
    }
}
