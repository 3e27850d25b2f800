/*
 * Flag set of restore scopes, where ViewLayout is zero and Full equals Documents | Project.
 */
using System;

namespace Devart.Shell.Studio.Services.Documents.Cache
{
    [Flags]
    public enum RestoredScope
    {
        ViewLayout = 0,
        Documents = 1,
        Project = 2,
        Full = 3,
    }
}
