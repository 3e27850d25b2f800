/*
 * Extends the SQL data-type context so that user table types are offered alongside the inherited
 * types.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlTableDataTypeContext : SqlDataTypeContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlTableDataTypeContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.UserTableType);
		}
	}
}
