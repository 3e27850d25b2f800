using System.CodeDom.Compiler;
using System.Threading;
using Devart.LinqInsight.Implementation;

namespace Devart.LinqInsight
{
	public interface IQueryExecutor
	{
		SourceCodeInfo SourceCode { get; }

		ExecutionBlock Prepare(CancellationToken cancellationToken);

		string Compile(ExecutionBlock block, CancellationToken cancellationToken, out CompilerErrorCollection errors);

		object Execute(string assemblyPath, ExecutionBlock block);
	}
}
