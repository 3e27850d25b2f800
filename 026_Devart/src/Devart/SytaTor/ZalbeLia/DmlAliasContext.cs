/*
 * Code context offering aliases, with table sources as its third type set and reference analysis
 * off.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class DmlAliasContext : CodeContext
	{
		public DmlAliasContext(string name)
			: base(name, DeclarationType.Alias, null, DeclarationType.TableSource)
		{
			SetProperty("AnalyzeReference", false);
		}
	}
}
