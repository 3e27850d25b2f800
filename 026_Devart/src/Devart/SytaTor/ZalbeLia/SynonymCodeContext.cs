/*
 * Code context offering synonyms, with databases as its second type set and reference analysis
 * switched off.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class SynonymCodeContext : CodeContext
	{
		public SynonymCodeContext(string name) : base(name, DeclarationType.Synonym, DeclarationType.Database)
		{
			SetProperty("AnalyzeReference", false);
		}		
	}
}
