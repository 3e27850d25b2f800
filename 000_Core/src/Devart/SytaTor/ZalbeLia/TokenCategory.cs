namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>The categories a grammar gives a token (flags: a token may be a keyword and a function).</summary>
    [System.Flags]
    public enum TokenCategory
    {
        None = 0,
        Charset = 1 << 0,
        Command = 1 << 1,
        ConfigurationOption = 1 << 2,
        Constant = 1 << 3,
        DataType = 1 << 4,
        Default = 1 << 5,
        Empty = None,
        Function = 1 << 6,
        FunctionInBrackets = 1 << 7,
        Keyword = 1 << 8,
        KeywordBuiltin = 1 << 9,
        KeywordWithFunctionSyntax = 1 << 10,
        Number = 1 << 11,
        ReservedCategory = 1 << 12,
        SelectStatement = 1 << 13,
        Type = 1 << 14,
        CategoryBuiltIn = 1 << 15,
        FutureKeyword = 1 << 16,
        ReservedKeyword = 1 << 17
    }
}
