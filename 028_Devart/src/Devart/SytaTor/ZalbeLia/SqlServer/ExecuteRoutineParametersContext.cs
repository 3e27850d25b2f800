/*
 * Context for the arguments of an executed routine. Parameters, variables and system variables are
 * always accepted, and any caller types are added. The base also gets the routine-like types
 * (functions, procedures, synonyms, mapped routines) twice: once alone, and once with database,
 * schema and linked-server qualifiers.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class ExecuteRoutineParametersContext : CodeContext
	{
		static BitSet paramTypes = DeclarationType.Parameter | DeclarationType.Variable | DeclarationType.SystemVariable;
        static BitSet credTypes = DeclarationType.Function | DeclarationType.Procedure | DeclarationType.Synonym | DeclarationType.MappedStoredRoutine;
        static BitSet types = credTypes | DeclarationType.Database | DeclarationType.Schema | DeclarationType.LinkedServer;


        /// <summary>
        /// Chains with None, so only the parameter and variable types make up the first set.
        /// </summary>
        public ExecuteRoutineParametersContext(string name)
            : this(name, DeclarationType.None)
        {
        }

		/// <summary>
		/// The types parameter hides the static field of the same name, so the qualified reference
		/// picks the field.
		/// </summary>
		public ExecuteRoutineParametersContext(string name, BitSet types)
			: base(name, paramTypes | types, ExecuteRoutineParametersContext.types, ExecuteRoutineParametersContext.credTypes)
		{
			this.SetProperty(SqlContextProps.ParameterInfoAllowed, true);
			this.SetProperty(SqlContextProps.SupportsParametersAsMembers, true);
		}
	}
}
