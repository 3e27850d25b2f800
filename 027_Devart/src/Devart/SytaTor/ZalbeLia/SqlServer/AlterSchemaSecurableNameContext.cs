/*
 * Code context listing the object kinds offered as securable names: tables, views, functions,
 * procedures, user, table and CLR types, XML schema collections, synonyms and schemas.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class AlterSchemaSecurableNameContext : CodeContext
	{
		public AlterSchemaSecurableNameContext(CodeContexts name)
			: base(name, contextTypes, DeclarationType.Database)
		{
		}

		/// <summary>
		/// Static, so the one set is shared by every instance; database is passed separately to the
		/// base.
		/// </summary>
		private static Devart.Shell.Common.BitSet contextTypes = DeclarationType.Table | DeclarationType.View | DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Procedure | DeclarationType.UserDataType | DeclarationType.UserTableType | DeclarationType.ClrDataType | DeclarationType.XmlSchemaCollection | DeclarationType.Synonym | DeclarationType.Schema;
	}
}
