namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>The keywords expected at the caret, and what else the parser expects there (a declaration, an identifier, functions, data types).</summary>
    public interface IKeywordList : System.Collections.IEnumerable
    {
        int Count { get; }

        int ExpectedDataTypesNumber { get; }

        int ExpectedFunctionsNumber { get; }

        bool IsDeclarationExpected { get; }

        bool IsIdentifierExpected { get; }
    }
}
