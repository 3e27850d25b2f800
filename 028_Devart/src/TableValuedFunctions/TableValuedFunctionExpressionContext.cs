/*
 * Extends the system-variable expression context, which already adds schemas and system variables,
 * with table-valued functions.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace TableValuedFunctions
{
	internal class TableValuedFunctionExpressionContext : SingleValueContexts.SystemVariableExpressionContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TableValuedFunctionExpressionContext(CodeContexts name)
			: base(name)
		{
			base.AddType(DeclarationType.TableValuedFunction);
		}
	}
}
