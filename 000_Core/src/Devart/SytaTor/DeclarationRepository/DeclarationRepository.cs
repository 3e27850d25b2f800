using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A declaration repository in memory: scopes are registered under their monikers, searches run over the
    /// scopes named, and LoadUp hands each update request to the loader given (the provider that reads members
    /// and properties from the server), raising the version when anything changed.
    /// </summary>
    public class DeclarationRepository : IDeclarationRepository
    {
        private readonly Dictionary<string, IScope> scopes = new Dictionary<string, IScope>(StringComparer.OrdinalIgnoreCase);
        private readonly Func<DeclarationUpdateInfo, bool> loader;
        private int version = 1;

        public DeclarationRepository(Func<DeclarationUpdateInfo, bool> loader = null)
        {
            this.loader = loader;
        }

        public int Version
        {
            get { return version; }
        }

        /// <summary>Adds or replaces the scope of that moniker; the version grows.</summary>
        public void SetScope(string moniker, IScope scope)
        {
            lock (scopes)
            {
                if (scope == null)
                    scopes.Remove(moniker);
                else
                    scopes[moniker] = scope;
                version++;
            }
        }

        public void Clear()
        {
            lock (scopes)
            {
                scopes.Clear();
                version++;
            }
        }

        public IRepositorySearchResult<T> GetDeclarations<T>(IDeclarationSearchStrategy<T> strategy, IEnumerable<string> scopeMonikers)
        {
            List<IScope> found;
            int current;
            lock (scopes)
            {
                found = (scopeMonikers ?? Enumerable.Empty<string>())
                    .Where(m => m != null && scopes.ContainsKey(m)).Select(m => scopes[m]).ToList();
                current = version;
            }
            IncompletesStorage incompletes = new IncompletesStorage(current);
            T result = strategy.Search(found, incompletes);
            return new RepositorySearchResult<T>(result, incompletes, current);
        }

        public ILocation GetScopeLocation(string scopeMoniker)
        {
            IScope scope;
            lock (scopes)
                return scopeMoniker != null && scopes.TryGetValue(scopeMoniker, out scope) ? scope.Location : null;
        }

        public void AddScope(string scopeMoniker, IScopeProvider provider, bool inBackground)
        {
            Action add = () => SetScope(scopeMoniker, provider.GetScope(scopeMoniker));
            if (inBackground)
                Task.Run(add);
            else
                add();
        }

        public Task LoadUp(IIncompletesStorage incompletes)
        {
            return Task.Run(() =>
            {
                bool changed = false;
                if (loader != null && incompletes != null)
                    foreach (DeclarationUpdateInfo updateInfo in incompletes.UpdateInfos.ToList())
                        changed |= loader(updateInfo);
                if (changed)
                    lock (scopes)
                        version++;
            });
        }
    }
}
