/*
 * Resolves a declaration from a DeclarationPath. SearchPath returns the path's declaration at once
 * when it is set, paired with an empty incompletes storage and the path's version. Otherwise it
 * builds a strategy from the path and asks the repository service to search the locations named by
 * the path and its parents. The strategy's Search returns the declaration captured at
 * construction. The constructor also records the moniker and version of the nearest
 * script-snapshot location for the snapshot interface.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    public class DeclarationByPathSearchStrategy : IDeclarationSearchStrategy<IDeclaration>, IDeclarationSnapshotSearchStrategy
    {
        /// <summary>
        /// Copied from path.Declaration in the constructor and returned unchanged by Search.
        /// </summary>
        readonly IDeclaration foundDeclaration;
        /// <summary>
        /// Moniker and version of the nearest snapshot ancestor; with no such ancestor they stay
        /// null and -1.
        /// </summary>
        string snapshotMoniker;
        int snapshotVersion;

        protected DeclarationByPathSearchStrategy(DeclarationPath path)
        {
            foundDeclaration = path.Declaration;
            UpdateMonikerAndVersion(path);
        }

        /// <summary>
        /// A null declaration gives a null path instead of a path with no declaration.
        /// </summary>
        public static DeclarationPath BuildPath(IDeclaration declaration, int repositoryVersion)
        {
            if (declaration == null)
                return null;

            return new DeclarationPath(declaration, repositoryVersion);
        }

        public string Moniker
        {
            get { return snapshotMoniker; }
            private set { snapshotMoniker = value; }
        }
        public int Version
        {
            get { return snapshotVersion; }
            private set { snapshotVersion = value; }
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return foundDeclaration;
        }

        public static IRepositorySearchResult<IDeclaration> SearchPath(DeclarationPath path)
        {
            // An already attached declaration needs no repository lookup.
            if (path.Declaration != null)
                return new RepositorySearchResult<IDeclaration>(path.Declaration, IncompletesStorage.Empty, path.Version);

            var declarationRepository = ServiceManager.GetService<IDeclarationRepository>();
            var searchStrategy = new DeclarationByPathSearchStrategy(path);
            return declarationRepository.GetDeclarations(searchStrategy, FormMonikers(path));
        }

        public IDeclaration FilterResults(IDeclaration list)
        {
            return list;
        }

        /// <summary>
        /// Walks from the path through its Parent links, adding each location moniker once,
        /// innermost first; a chain A, B, A gives [A, B].
        /// </summary>
        static List<string> FormMonikers(DeclarationPath path)
        {
            var monikers = new List<string>();
            while (path != null)
            {
                if (!monikers.Contains(path.Location.Moniker))
                    monikers.Add(path.Location.Moniker);

                path = path.Parent;
            }

            return monikers;
        }

        /// <summary>
        /// Sets snapshot's parent moniker and version 
        /// </summary>
        private void UpdateMonikerAndVersion(DeclarationPath path)
        {
            var parent = FindParentSnapshot(path);
            Moniker = GetMoniker(parent?.Location);
            // With no snapshot ancestor, parent is null, so Moniker becomes null and Version -1.
            Version = parent?.Version ?? -1;
        }

        /// <summary>
        /// Climbs nested script locations to the outermost one and returns its moniker; a null
        /// location gives null.
        /// </summary>
        string GetMoniker(ILocation location)
        {
            IScriptLocation scriptLocation = location as IScriptLocation;
            if ((scriptLocation != null) && (scriptLocation.Parent != null))
                return GetMoniker(scriptLocation.Parent);
            return location?.Moniker;
        }

        /// <summary>
        /// Checks the path itself before its parents, so a path that is itself a snapshot is
        /// returned as is; every path in the chain needs a non-null Location.
        /// </summary>
        DeclarationPath FindParentSnapshot(DeclarationPath path)
        {
            if (path.Location.Type != LocationType.ScriptSnapshot)
            {
                if (path.Parent == null)
                    return null;

                return FindParentSnapshot(path.Parent);
            }
            else
                return path;
        }

    }
}
