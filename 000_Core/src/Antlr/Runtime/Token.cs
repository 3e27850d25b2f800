namespace Antlr.Runtime
{
    /// <summary>
    /// The token constants of the older Antlr runtime under the name 023's token readers use
    /// (the served Antlr3.Runtime 3.5 names them TokenTypes.EndOfFile).
    /// </summary>
    public static class Token
    {
        public const int EOF = -1;
    }
}
