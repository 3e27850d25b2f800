/*
 * Registers the four options-page help keywords from HelpKeywords with CommonHelpKeywords twice.
 * The first pass uses a Hashtable that pairs each keyword with a number, and the second uses a
 * dictionary that pairs it with a web topic name.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
    using Devart.Shell.Common;

    internal static class HelpKeywordRegistrator
	{
		internal static void Register()
		{
            CommonHelpKeywords.AddKeywordTable(new Hashtable()
			{
				{HelpKeywords.OptionsZalbeLiaGeneral, 560},
				{HelpKeywords.OptionsZalbeLiaAdvanced, 581},
				{HelpKeywords.OptionsZalbeLiaListMembers, 559},
				{HelpKeywords.OptionsZalbeLiaAlias, 580},
				});

			// Runs after the numeric table, so each keyword given a number above also gets a web
			// topic. The caption keyword appears in neither table.
			AddWebHelpKeywords();
		}

		private static void AddWebHelpKeywords()
		{
            CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>() {
                    { HelpKeywords.OptionsZalbeLiaGeneral, "General_Code_Completion_Text_Editor_Options_Dialog_Box"},
                    { HelpKeywords.OptionsZalbeLiaAdvanced, "Advanced_Code_Completion_Text_Editor_Options"},
                    { HelpKeywords.OptionsZalbeLiaListMembers, "List_Members_Code_Completion_Text_Editor_Options"},
                    { HelpKeywords.OptionsZalbeLiaAlias, "Alias_Code_Completion_Text_Editor_Options_Dialog_Box"}
            });
		}

	}
}
