using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// Where a declaration search is made: the caret's place, the document, its syntax and code contexts, and
    /// the default owners there.
    /// </summary>
    public interface ISearchStrategyParameters
    {
        ICodeContext CodeContext { get; }

        IZalbeLiaEnvironmentDescriptor Environment { get; }

        Point Location { get; }

        ISyntaxContext SyntaxContext { get; }

        IDefaultNameMap DefaultOwners { get; }
    }
}
