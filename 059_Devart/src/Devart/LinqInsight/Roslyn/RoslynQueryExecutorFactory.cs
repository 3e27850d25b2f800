/*
 * Singleton factory, reached through Instance since the constructor is private, that creates a new
 * Roslyn-based query executor for each request.
 */
namespace Devart.LinqInsight.Roslyn
{
    public sealed class RoslynQueryExecutorFactory : QueryExecutorFactory
    {
        public static readonly QueryExecutorFactory Instance = new RoslynQueryExecutorFactory();

        private RoslynQueryExecutorFactory()
        {
        }

        public override IQueryExecutor CreateQueryExecutor(IQueryExecutorClient client, IDebuggerIntegration debugger, SourceCodeInfo sourceCode)
        {
            return new RoslynQueryExecutor(sourceCode, client, debugger);
        }
    }
}
