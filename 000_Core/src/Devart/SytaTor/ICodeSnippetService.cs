using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's ICodeSnippetService, as its callers use it.
    /// </summary>
    public interface ICodeSnippetService
    {
        IList<ICodeFragment> GetSnippets(Guid providerId);

        IList<ICodeFragment> FindSnippet(Guid providerId, string shortcut);
    }
}
