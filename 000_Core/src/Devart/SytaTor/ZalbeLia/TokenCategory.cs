namespace Devart.SytaTor.ZalbeLia
{
    public enum TokenCategory
    {
        Charset,
        Command,
        ConfigurationOption,
        Constant,
        DataType,
        Default,
        Empty,
        Function,
        FunctionInBrackets,
        Keyword,
        KeywordBuiltin,
        KeywordWithFunctionSyntax,
        None,
        Number,
        ReservedCategory,
        SelectStatement,
        Type
    }
}
