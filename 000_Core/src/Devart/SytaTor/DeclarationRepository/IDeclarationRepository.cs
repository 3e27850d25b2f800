using System.Collections.Generic;
using System.Threading.Tasks;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The store of declarations the completion engine searches: scopes (scripts, databases) by moniker, a
    /// version that grows with each change, and the loading of what a search found incomplete.
    /// </summary>
    public interface IDeclarationRepository
    {
        int Version { get; }

        /// <summary>Runs the search over the scopes of those monikers (unknown monikers are skipped).</summary>
        IRepositorySearchResult<T> GetDeclarations<T>(IDeclarationSearchStrategy<T> strategy, IEnumerable<string> scopeMonikers);

        ILocation GetScopeLocation(string scopeMoniker);

        /// <summary>Adds the scope that the provider gives for the moniker, on a worker task when inBackground.</summary>
        void AddScope(string scopeMoniker, IScopeProvider provider, bool inBackground);

        /// <summary>Loads what the storage asks for; the version grows when anything was loaded.</summary>
        Task LoadUp(IIncompletesStorage incompletes);

        /// <summary>Drops all scopes, so that they are read anew (the completion's Refresh command).</summary>
        void Clear();
    }
}
