using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlParameterDefaultValueContext : ConstantExpressionContext
	{
		public SqlParameterDefaultValueContext(string name)
			: base(name)
		{
			// Parameters cannot be used as parameter default values.
			RemoveTypes(DeclarationType.Parameter);
		}
	}
}
