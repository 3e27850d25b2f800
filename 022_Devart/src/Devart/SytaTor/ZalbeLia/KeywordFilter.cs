/*
 * Ready-made keyword predicates for CodeContext; any keyword a predicate returns true for is
 * removed from the context's list.
 */
using System;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia {

  public static class KeywordFilter {

    /// <summary>
    /// Function keywords are dropped unless they are FunctionKeywordItem instances.
    /// </summary>
    public static Predicate<KeywordItem> ExcludeFunction = keyword => keyword.IsFunction && !(keyword is FunctionKeywordItem);

    public static Predicate<KeywordItem> ExcludeDataType = keyword => keyword.IsDataType;

    public static Predicate<KeywordItem> ExcludeCharset = keyword => keyword.IsCharset;

    public static Predicate<KeywordItem> ExcludeScope = keyword => (keyword.Category & KeywordCategory.Scope) == KeywordCategory.Scope;

  }
}
