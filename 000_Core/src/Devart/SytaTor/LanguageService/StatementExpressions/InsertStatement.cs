namespace Devart.SytaTor.LanguageService.StatementExpressions
{
    /// <summary>
    /// An INSERT statement of the model. ValidateValuesCount: whether the statement's rows must hold as many
    /// values as its column list (the insert highlighter turns it off while it reads a statement being typed).
    /// </summary>
    public class InsertStatement
    {
        public static bool ValidateValuesCount { get; set; } = true;
    }
}
