using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The store of declarations the completion engine searches: scopes (scripts, databases) by moniker, a
    /// version that grows with each change, and the loading of what a search found incomplete.
    /// Its callers ask the shell for it as a service (GetService), which takes the interface's id.
    /// </summary>
    [Guid("E6A27313-39A2-4AAE-80DB-49FE3BC6B75A")]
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
