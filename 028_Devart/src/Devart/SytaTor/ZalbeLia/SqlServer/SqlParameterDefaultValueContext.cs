/*
 * Takes the constant expression context and removes the Parameter type from it.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlParameterDefaultValueContext : ConstantExpressionContext
	{
		public SqlParameterDefaultValueContext(string name)
			: base(name)
		{
			this.RemoveTypes(DeclarationType.Parameter);
		}
	}
}
