/*
 * A call stack whose items are SqlServerIdentifierState objects, so every stacked identifier
 * follows the SQL Server reset, token and double-colon rules.
 */
namespace o9CP
{
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;

    internal class SqlServerCallStackState : CallStackState
    {
        public SqlServerCallStackState(SqlSyntaxSchema syntax) : base(syntax)
        {
        }

        protected override ComplexIdentifierState CreateStackItem()
        {
            return new SqlServerIdentifierState(base.syntaxSchema);
        }
    }
}
