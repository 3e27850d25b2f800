/*
 * Registers help keywords for the code-completion option pages, but only when running inside
 * Visual Studio. Each of the four option keys gets a numeric table entry and a web topic name.
 */
using System.Collections;
using System.Collections.Generic;

using Devart.Shell;
using Devart.Shell.Common;
using ZalbeLiaHelpTopics;

namespace HelpKeywordRegistration
{
	internal static class HelpKeywordInstaller
	{
		internal static void RegisterHelpKeywords()
		{
			// In any other IDE, neither table is registered.
			if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
				return;

			CommonHelpKeywords.AddKeywordTable(new Hashtable()
			{
				{ ZalbeLiaOptionKeys.GeneralOptionsKey, 560 },
				{ ZalbeLiaOptionKeys.AdvancedOptionsKey, 581 },
				{ ZalbeLiaOptionKeys.ListMembersOptionsKey, 559 },
				{ ZalbeLiaOptionKeys.AliasOptionsKey, 580 },
			});

			// The web table uses the same four keys as the numeric table above.
			AddWebKeywordTable();
		}

		private static void AddWebKeywordTable()
		{
			CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>()
			{
				{ ZalbeLiaOptionKeys.GeneralOptionsKey, "General_Code_Completion_Text_Editor_Options_Dialog_Box" },
				{ ZalbeLiaOptionKeys.AdvancedOptionsKey, "Advanced_Code_Completion_Text_Editor_Options" },
				{ ZalbeLiaOptionKeys.ListMembersOptionsKey, "List_Members_Code_Completion_Text_Editor_Options" },
				{ ZalbeLiaOptionKeys.AliasOptionsKey, "Alias_Code_Completion_Text_Editor_Options_Dialog_Box" },
			});
		}
	}
}
