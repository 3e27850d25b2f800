using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace RoutineExpansion
{
	/// <summary>
	/// Adds synonyms and functions to what the base routine expansion offers.
	/// </summary>
	class RoutineExpansionContext : ExpandRoutineContext
	{
		public RoutineExpansionContext()
		{
			this.AddType(DeclarationType.Synonym | DeclarationType.Function);
		}
	}
}
