using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace SingleValueContexts
{
	/// <summary>
	/// Expression context with schema-qualified names and system variables.
	/// </summary>
	internal class SystemVariableExpressionContext : ExpressionContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SystemVariableExpressionContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.Schema | DeclarationType.SystemVariable);
		}
	}
}
