namespace Devart.SytaTor.ZalbeLia
{
	public class ExpandRoutineContext : CodeContext
	{
		/// <summary>
		/// Unnamed context listing procedures and functions, qualified by schema or database.
		/// </summary>
		public ExpandRoutineContext() :
			base(string.Empty,
			DeclarationRepository.DeclarationType.Procedure | DeclarationRepository.DeclarationType.Function,
			DeclarationRepository.DeclarationType.Schema | DeclarationRepository.DeclarationType.Database)
		{
		}
	}
}
