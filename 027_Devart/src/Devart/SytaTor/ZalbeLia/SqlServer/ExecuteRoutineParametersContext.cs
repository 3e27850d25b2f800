/*
 * Code context offering parameters, variables and system variables plus any caller-given types,
 * with routine kinds as local owners and those plus database, schema and server kinds as owners;
 * parameter info and parameters-as-members are enabled.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class ExecuteRoutineParametersContext : CodeContext
	{
		/// <summary>
		/// Passing None adds no types beyond typesFilter.
		/// </summary>
		public ExecuteRoutineParametersContext(CodeContexts name)
			: this(name, DeclarationType.None)
		{
		}

		public ExecuteRoutineParametersContext(CodeContexts name, BitSet types)
			: base(name, typesFilter | types, ownersFilter, localOwnersFilter)
		{
			SetProperty("ParameterInfoAllowed", true);
			SetProperty("SupportsParametersAsMembers", true);
		}

		private static BitSet typesFilter = DeclarationType.Parameter | DeclarationType.Variable | DeclarationType.SystemVariable;

		private static BitSet localOwnersFilter = DeclarationType.Function | DeclarationType.Procedure | DeclarationType.Synonym | DeclarationType.MappedStoredRoutine;

		/// <summary>
		/// Built from localOwnersFilter, which static initialization sets first because it is
		/// declared above; declaring it below would make this read it before it is set.
		/// </summary>
		private static BitSet ownersFilter = localOwnersFilter | DeclarationType.Database | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Server;
	}
}
