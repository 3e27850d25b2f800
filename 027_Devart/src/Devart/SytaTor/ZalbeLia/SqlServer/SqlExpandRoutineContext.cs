/*
 * Routine expansion context that adds synonyms and functions to its base types.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlExpandRoutineContext : ExpandRoutineContext
	{
		public SqlExpandRoutineContext()
		{
			AddType(DeclarationType.Synonym | DeclarationType.Function);
		}
	}
}
