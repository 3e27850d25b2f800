/*
 * Prepares the editor copy used for printing from the stored "Text" options. It sets or clears the
 * shared header flag before the base setup runs. It then turns off outlining and line-separator
 * indentation, and makes line numbers and visible white space follow the saved settings.
 */
using VelneNo.Editor;

namespace Devart.Shell
{
    internal class CustomEditorPrintDocument : EditorPrintDocument
    {
        public CustomEditorPrintDocument(IPrinting printing, System.Drawing.Printing.PrinterSettings settings)
            : base(printing, settings)
        {
        }

        public override void Initialize(ISyntaxEdit edit, bool calcPages)
        {
            if ((bool)ServiceManager.Options.GetValue("Text", "PrintTextHeader"))
                this.Printing.Options |= PrintOptions.UseHeader;
            else
                this.Printing.Options &= ~PrintOptions.UseHeader;

            // With a null edit the base setup is skipped, but the lines below still adjust the
            // current PrintEdit.
            if (edit != null)
                base.Initialize(edit, calcPages);
            this.PrintEdit.DisplayLines.AllowOutlining = false;
            this.PrintEdit.LineSeparator.Options &= ~SeparatorOptions.LinesIndent;

            if ((bool)ServiceManager.Options.GetValue("Text", "PrintLinenumbers"))
                this.PrintEdit.Gutter.Options |= GutterOptions.PaintLineNumbers;
            else
                this.PrintEdit.Gutter.Options &= ~GutterOptions.PaintLineNumbers;
            this.PrintEdit.WhiteSpace.Visible = (bool)ServiceManager.Options.GetValue("Text", "PrintWhitespace");
        }
    }
}
