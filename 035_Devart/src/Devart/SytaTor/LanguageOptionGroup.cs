/*
 * Registers the language options: seven boolean switches that all default to true, plus two
 * integer limits.
 */
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	internal sealed class LanguageOptionGroup : SimpleOptionGroup
	{
		public LanguageOptionGroup()
		{
			AddOption("LoadDbCompletions", true);
			AddOption("SortColumns", true);
			AddOption("CollapseRegions", true);
			AddOption("OutliningOnFileOpen", true);
			AddOption("HighlightSelects", true);
			AddOption("UnderlineSyntaxErrors", true);
     	    AddOption("SyntaxHighlight", true);
			// The product is 10,485,760, computed at compile time.
			AddOption("HighlightScriptSize", 10 * 1024 * 1024);
			AddOption("MaxSyntaxErrorsCount", 100);
        }
	}
}
