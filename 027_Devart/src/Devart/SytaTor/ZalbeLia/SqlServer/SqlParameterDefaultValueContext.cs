/*
 * Constant expression context that removes parameters from the types its base offers.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlParameterDefaultValueContext : ConstantExpressionContext
	{
		public SqlParameterDefaultValueContext(CodeContexts name)
			: base(name)
		{
			RemoveTypes(DeclarationType.Parameter);
		}
	}
}
