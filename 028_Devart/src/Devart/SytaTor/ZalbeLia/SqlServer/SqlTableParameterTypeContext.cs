/*
 * Extends the SQL data-type context with user table types. Its setup is the same as
 * SqlTableDataTypeContext.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlTableParameterTypeContext : SqlDataTypeContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlTableParameterTypeContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.UserTableType);
		}
	}
}
