using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes the name of the procedure being executed.
	/// </summary>
	public class ExpandRoutineContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpandRoutineContext" /> class.
		/// </summary>
		public ExpandRoutineContext() : base(0, DeclarationType.Function | DeclarationType.Procedure | DeclarationType.MappedStoredRoutine, DeclarationType.Schema | DeclarationType.Database)
		{
		}
	}
}
