/*
 * Registers help lookups for the four option pages keyed by HelpKeywords, but only when the shell
 * reports Visual Studio as the IDE. Register first adds a Hashtable that maps each keyword to a
 * numeric value, then calls AddWebKeywords to add a second table that maps the same four keywords
 * to page-name strings. Under any other IDE type, neither table is added.
 */
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
    static class HelpKeywordRegistrator
    {
        static internal void Register()
        {
            if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
                return;
            // Each keyword appears in both tables; OptionZalbeLiaCaption is in neither.
            CommonHelpKeywords.AddKeywordTable(new Hashtable()
                {
                    {HelpKeywords.OptionsZalbeLiaGeneral, 0x230}, //  560
                    {HelpKeywords.OptionsZalbeLiaAdvanced, 0x245}, //  581
                    {HelpKeywords.OptionsZalbeLiaListMembers, 0x22F}, //  559
                    {HelpKeywords.OptionsZalbeLiaAlias, 0x244} //  580
                });
            AddWebKeywords();
        }

        private static void AddWebKeywords()
        {
            CommonHelpKeywords.AddWebKeywordTable(new Dictionary<String, String>()
                {
                    {HelpKeywords.OptionsZalbeLiaGeneral, "General_Code_Completion_Text_Editor_Options_Dialog_Box"},
                    {HelpKeywords.OptionsZalbeLiaAdvanced, "Advanced_Code_Completion_Text_Editor_Options"},
                    {HelpKeywords.OptionsZalbeLiaListMembers, "List_Members_Code_Completion_Text_Editor_Options"},
                    {HelpKeywords.OptionsZalbeLiaAlias, "Alias_Code_Completion_Text_Editor_Options_Dialog_Box"}
                });
        }
    }
}
