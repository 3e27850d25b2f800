using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's ICodeSnippetService, as its callers use it. The service manager keys
    /// it by this Guid (the studio's own; under Mono an interface without one has an empty GUID).
    /// </summary>
    [System.Runtime.InteropServices.Guid("61D0293D-D856-42BD-9E81-7476CE6D4C1B")]
    public interface ICodeSnippetService
    {
        IList<ICodeFragment> GetSnippets(Guid providerId);

        IList<ICodeFragment> FindSnippet(Guid providerId, string shortcut);
    }
}
