/*
 * Registers help keywords only when the shell's IdeType is DevStudio2010, and for any other IDE
 * nothing is added. The same four keys are mapped to numbers in a keyword table and, through
 * RegisterWebKeywords, to topic names in a web keyword table.
 */
namespace App.HelpKeywords
{
    using Devart.Shell;
    using Devart.Shell.Utils;
    using System.Collections;
    using System.Collections.Generic;

    internal static class HelpKeywordRegistrar
    {
        internal static void RegisterHelpKeywords()
        {
            if (ServiceManager.Shell.IdeType == IdeType.DevStudio2010)
            {
                // The web table uses the same four keys, so a key added here also needs an entry
                // there.
                CommonHelpKeywords.AddKeywordTable(new Hashtable { { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.AQO1cbN4UK, 560 }, { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.aDx1tdGH0R, 581 }, { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.Kox16jQu3j, 559 }, { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.Vix1axqTug, 580 } });
                RegisterWebKeywords();
            }
        }

        private static void RegisterWebKeywords()
        {
            CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string> { { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.AQO1cbN4UK, "General_Code_Completion_Text_Editor_Options_Dialog_Box" }, { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.aDx1tdGH0R, "Advanced_Code_Completion_Text_Editor_Options" }, { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.Kox16jQu3j, "List_Members_Code_Completion_Text_Editor_Options" }, { TALEHncf6h9XdZBWB0r.YiSoFvc7vQkTqRWE5ww.Vix1axqTug, "Alias_Code_Completion_Text_Editor_Options_Dialog_Box" } });
        }
    }
}
