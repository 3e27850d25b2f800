/*
 * Supplies one shared factory that hands out query executors for the ILSpy-based preparation path.
 * The static constructor creates the only instance, and the private constructor stops other code
 * from making more.
 */
using ICSharpCode.NRefactory.CSharp;

namespace Devart.LinqInsight.ILSpy
{
	public sealed class ILSpyQueryExecutorFactory : QueryExecutorFactory
	{
		public static readonly QueryExecutorFactory Instance;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ILSpyQueryExecutorFactory()
		{
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IQueryExecutor CreateQueryExecutor(IQueryExecutorClient client, IDebuggerIntegration debugger, SourceCodeInfo sourceCode)
		{
			// Each call returns a new executor built from the given source info, client and
			// debugger. The factory holds no per-request state, so the shared instance can serve
			// every request.
			return new ILSpyQueryPreparation.ILSpyQueryExecutor(sourceCode, client, debugger);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ILSpyQueryExecutorFactory()
		{
			ILSpyQueryExecutorFactory.Instance = new ILSpyQueryExecutorFactory();
		}
	}
}
