/*
 * Adds schemas and system variables to the declarations accepted by the expression context.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace SingleValueContexts
{
	internal class SystemVariableExpressionContext : ExpressionContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SystemVariableExpressionContext(CodeContexts name)
			: base(name)
		{
			base.AddType(DeclarationType.Schema | DeclarationType.SystemVariable);
		}
	}
}
