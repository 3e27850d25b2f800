/*
 * Resolves a DeclarationPath back to a live declaration through the repository service, and builds
 * such paths from declarations. The search covers every distinct location moniker along the path's
 * parent chain. It repeats after loading whenever the repository reports the result as incomplete.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;

public class DeclarationUtil
{
    public static async Task<IDeclaration> GetDeclarationByPath(DeclarationPath path)
    {
        try
        {
            var searchResult = await GetDeclarationsByPathCore(path);
            return searchResult.Result;
        }
        catch
        {
            // Any exception from the search is replaced by DeclarationNotFoundException, and the
            // original one is dropped.
            throw new DeclarationNotFoundException();
        }   
    }

    public static DeclarationPath BuildPath(IDeclaration declaration)
    {
        if (declaration == null)
            return null;

        // Recurses up the parent chain, so the root path ends with a null Parent.
        return new DeclarationPath
        {
            Declaration = declaration,
            Location = declaration.Location,
            Name = declaration.Name,
            Type = declaration.Type,
            Parent = BuildPath(declaration.Parent),
            IsUnreal = DeclarationExtensions.IsUnreal(declaration)
        };
    }

    private static List<string> GetHierarchyMonikers(DeclarationPath path)
    {
        var resultMonikers = new List<string>();
        while (path != null)
        {
            // Keeps first-seen order, child first, and skips monikers that are already listed.
            if (!resultMonikers.Contains(path.Location.Moniker))
                resultMonikers.Add(path.Location.Moniker);
            path = path.Parent;
        }

        return resultMonikers;
    }

    internal static async Task<IRepositorySearchResult<IDeclaration>> GetDeclarationsByPathCore(DeclarationPath path)
    {
        var repository = ServiceManager.GetService<IDeclarationRepository>();
        var strategy = new DeclarationByPathSearchStrategy(path);
        var searchResult = repository.GetDeclarations(strategy, GetHierarchyMonikers(path));
        if (searchResult.IncompleteInfo.IsIncomplete)
        {
            // Loads the missing part and searches again, and this recursion ends only once a
            // search comes back complete.
            await repository.LoadUp(searchResult.IncompleteInfo);
            return await GetDeclarationsByPathCore(path);
        }

        return searchResult;
    }
}
