using System;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The keyword filters of 023's code contexts over 023's KeywordItem: each predicate is true
    /// for a keyword that the context hides. A keyword of several words stays even where it is a
    /// function's.
    /// </summary>
    public static class KeywordFilter
    {
        public static Predicate<KeywordItem> ExcludeFunction = keyword => keyword.IsFunction && !(keyword is MultiKeywordItem);

        public static Predicate<KeywordItem> ExcludeDataType = keyword => keyword.IsDataType;
    }
}
