using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The name being typed at the caret as the parser sees it: its parts entered so far (a qualified name's
    /// owners and the last part), where it starts and ends, and the caret's position.
    /// </summary>
    public interface ISyntaxContext
    {
        List<CriteriaInfo> SearchCriteria { get; }

        Point Start { get; }

        Point End { get; }

        Point Position { get; }
    }
}
