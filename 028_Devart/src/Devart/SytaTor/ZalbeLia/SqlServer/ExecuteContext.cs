/*
 * Context for an executed routine. It accepts variables, parameters, functions, procedures,
 * synonyms and mapped routines, along with schema, database and linked-server qualifiers, and
 * turns on parameter info.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class ExecuteContext : CodeContext
	{
		/// <summary>
		/// Static set shared by all instances and passed whole to the base as its only set.
		/// </summary>
		static BitSet allTypes = DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Function | DeclarationType.Procedure |
				DeclarationType.Synonym | DeclarationType.MappedStoredRoutine | DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer;

		public ExecuteContext(string name)
			: base(name, allTypes)
		{
			this.SetProperty(SqlContextProps.AutoParenthesesSuppressed, true);
			this.SetProperty(SqlContextProps.ParameterInfoAllowed, true);
			this.SetProperty(SqlContextProps.AllowedSmartTag, 5);
		}
	}
}
