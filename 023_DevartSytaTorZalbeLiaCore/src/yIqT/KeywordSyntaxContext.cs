/*
 * A syntax context whose only criterion is the given keyword. The base receives end as its
 * position, and Start is then set to start.
 */
using System.Drawing;
using System.Collections.Generic;

using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace yIqT {
    internal class KeywordSyntaxContext : SyntaxContext {
        public KeywordSyntaxContext(string keyword, Point start, Point end) : base(new List<CriteriaInfo> { new CriteriaInfo(keyword) }, end) {
            Start = start;
        }
    }
}
