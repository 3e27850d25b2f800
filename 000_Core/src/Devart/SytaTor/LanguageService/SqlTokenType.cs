namespace Devart.SytaTor.LanguageService
{
    /// <summary>The signifiers a syntax schema numbers (SqlSyntaxSchema.GetSignifierNumber): the tokens that open and close a function call.</summary>
    public enum SqlTokenType
    {
        FunctionName,
        FunctionCloseToken
    }
}
