/*
 * Carries the declarations found so far, together with a task that may still be loading more of
 * them.
 */
#region Using Directives

using System.Collections.Generic;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;

#endregion

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common;

public class DataProviderResult
{
    public DataProviderResult(IList<IDeclaration> declarations, Task loadUpTask)
    {
        Declarations = declarations;
        LoadUpTask = loadUpTask;
    }

    public IList<IDeclaration> Declarations { get; }
    /// <summary>
    /// A null task means no load is pending, so the result counts as complete.
    /// </summary>
    public bool IsIncomplete => LoadUpTask != null && !LoadUpTask.IsCompleted;
    public Task LoadUpTask { get; }
}
