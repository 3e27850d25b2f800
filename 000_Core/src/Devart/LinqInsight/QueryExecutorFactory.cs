namespace Devart.LinqInsight
{
	/// <summary>
	/// Makes the analyser of one kind (Roslyn on source, the decompiler on a built assembly).
	/// </summary>
	public abstract class QueryExecutorFactory
	{
		public abstract IQueryExecutor CreateQueryExecutor(IQueryExecutorClient client, IDebuggerIntegration debugger, SourceCodeInfo sourceCode);
	}
}
