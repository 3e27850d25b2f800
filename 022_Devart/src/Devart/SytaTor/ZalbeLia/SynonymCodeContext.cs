using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides information about suggestions for a new or an existing synonym.
	/// </summary>
	public class SynonymCodeContext : CodeContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SynonymCodeContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public SynonymCodeContext(CodeContexts id) : base(id, DeclarationType.Synonym, DeclarationType.Database)
		{
			// The synonym name here is being declared, so there is no reference to resolve.
			base.SetProperty("AnalyzeReference", false);
		}
	}
}
