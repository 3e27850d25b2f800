/*
 * Wraps a list of declaration models as a repository search result, taking its incomplete-info and
 * version from an optional underlying declaration search result. When that result is null,
 * IncompleteInfo falls back to IncompletesStorage.Empty and Version to 0. The models are copied
 * into a new list by ToList, so later changes to the source sequence do not reach Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;

#nullable enable

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces
{
    public class DeclarationModelListResult : IRepositorySearchResult<IList<DeclarationModel>>
    {
        public DeclarationModelListResult(IEnumerable<DeclarationModel> models,
            IRepositorySearchResult<IDeclaration>? searchResult)
        {
            IncompleteInfo = searchResult?.IncompleteInfo ?? IncompletesStorage.Empty;
            Result = models.ToList();
            Version = searchResult?.Version ?? 0;
        }

        /// <summary>
        /// The only constructor that sets LocalOwners, and it takes a list-shaped search result
        /// rather than a single-declaration one.
        /// </summary>
        public DeclarationModelListResult(IEnumerable<DeclarationModel> models,
            IRepositorySearchResult<IList<IDeclaration>>? searchResult, LocalOwners localOwners)
        {
            IncompleteInfo = searchResult?.IncompleteInfo ?? IncompletesStorage.Empty;
            Result = models.ToList();
            Version = searchResult?.Version ?? 0;
            LocalOwners = localOwners;
        }

        /// <summary>
        /// Null when the first constructor was used.
        /// </summary>
        public LocalOwners? LocalOwners { get; }

        public IIncompletesStorage IncompleteInfo { get; }

        public IList<DeclarationModel> Result { get; }

        public int Version { get; }

        public void MergeSearchResults(
            IRepositorySearchResult<IList<DeclarationModel>> searchResult, 
            Func<IList<DeclarationModel>, IList<DeclarationModel>, IList<DeclarationModel>> mergeMethod)
        {
        }
    }
}
