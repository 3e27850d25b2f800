/*
 * Routine expansion context that also accepts synonyms and functions on top of what
 * ExpandRoutineContext supplies.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace RoutineExpansion
{
	class RoutineExpansionContext : ExpandRoutineContext
	{
		public RoutineExpansionContext()
		{
			this.AddType(DeclarationType.Synonym | DeclarationType.Function);
		}
	}
}
