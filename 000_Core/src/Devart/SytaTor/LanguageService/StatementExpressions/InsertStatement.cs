namespace Devart.SytaTor.LanguageService.StatementExpressions
{
    public enum InsertStatement
    {
        ValidateValuesCount
    }
}
