/*
 * Shared keyword predicates, each returning true for one kind of keyword: non-multi-word
 * functions, data types, charsets, or keywords with the Scope category flag.
 */
using KeywordItems;
using System;

namespace Devart.SytaTor.ZalbeLia
{
    public static class KeywordFilter
    {
        public static Predicate<KeywordItem> ExcludeFunction = delegate (KeywordItem keyword)
        {
            return keyword.IsFunction && !(keyword is MultiWordKeywordItem);
        };
        public static Predicate<KeywordItem> ExcludeDataType = delegate (KeywordItem keyword)
        {
            return keyword.IsDataType;
        };
        public static Predicate<KeywordItem> ExcludeCharset = delegate (KeywordItem keyword)
        {
            return keyword.IsCharset;
        };
        public static Predicate<KeywordItem> ExcludeScope = delegate (KeywordItem keyword)
        {
            // The mask tests only the Scope flag, so a keyword whose category also has other bits
            // set still matches.
            return (keyword.Category & KeywordCategory.Scope) == KeywordCategory.Scope;
        };
    }
}
