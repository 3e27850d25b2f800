/*
 * Context that offers synonyms under database owners, with reference analysis turned off.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class SynonymCodeContext: CodeContext
	{
		#region Constructors

		public SynonymCodeContext(string name)
			: base(name, DeclarationType.Synonym, DeclarationType.Database)
		{
			this.SetProperty("AnalyzeReference", false);
		}
		#endregion
	}
}
