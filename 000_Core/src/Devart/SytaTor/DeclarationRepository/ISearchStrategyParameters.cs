using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// What a declaration search looks for: the name entered so far, the kinds of results and owners allowed,
    /// the caret's place and script, its syntax and code contexts, and the default owners.
    /// </summary>
    public interface ISearchStrategyParameters
    {
        string ActiveScriptMoniker { get; }

        BitSet AllowedResultTypes { get; }

        BitSet AllowedOwnersTypes { get; }

        BitSet AllowedLocalOwnersTypes { get; }

        ICodeContext CodeContext { get; }

        List<CriteriaInfo> EnteredName { get; }

        IZalbeLiaEnvironmentDescriptor Environment { get; }

        bool IsNameEmpty { get; }

        Point Location { get; }

        ISyntaxContext SyntaxContext { get; }

        IDefaultNameMap DefaultOwners { get; }
    }
}
