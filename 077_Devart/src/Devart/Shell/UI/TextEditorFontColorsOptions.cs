/*
 * Registers the text editor's font and colors option page. It reuses the shared FontColorsOptions
 * page with the "Text" option group and a custom reset, and preselects the plain-text item after
 * the base page fills its list.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.TextEditor;
using TextEditorSR = Devart.Shell.TextEditorSR;

namespace Devart.Shell.UI
{
    [TextEditorOptionPageCategory]
    [OptionPage(Name = "OptionsForm_TextEditor", Resource = typeof(TextEditorSR), Order = 0)]
    class TextEditorFontColorsOptions : FontColorsOptions
    {
        public override bool CustomResetPageDefault => true;

        public override string HelpKeyword => CommonHelpKeywords.OptionsTextEditorFontColors;

        public override string OptionGroupId => "Text";

        public override void LoadToControls()
        {
            base.LoadToControls();
            // This runs after the base load so the list is already filled when the plain-text
            // entry is looked up.
            lbItems.SelectedIndex = lbItems.FindString(TextEditorSR.TextEditorOption_PlainText);
        }
    }
}
