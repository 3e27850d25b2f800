/*
 * Supplies the SQL Server context-detection state for the member list: an IdentifiersStackState
 * whose factory builds a fresh SqlServerComplexIdentifierState.
 */
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerMemberListContextHelper : MemberListContextHelper
	{
		public SqlServerMemberListContextHelper(IZalbeLiaController controller,
			ISchemaObjectNameConverter nameConverter) : base(controller, nameConverter)
		{
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			// The cast throws InvalidCastException if the schema is not a SqlSyntaxSchema.
			SqlSyntaxSchema sqlSchema = (SqlSyntaxSchema)syntaxSchema;
			return new IdentifiersStackState(sqlSchema, ()
				=> new SqlServerComplexIdentifierState(sqlSchema));		
		}
	}
}
