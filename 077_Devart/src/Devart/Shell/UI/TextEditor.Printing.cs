using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using VelneNo;
using VelneNo.Editor;
using VelneNo.IDEShell;
using Devart.Shell;
using Devart.Shell.Common;
using VelneNo.Common;

namespace Devart.Shell.UI
{
 // Summary:
 // Provides print functionality for the TextEditor class.
 internal class TextPrintDocument : EditorPrintDocument
 {
  // Summary:
  // Initializes a new instance of the TextPrintDocument class with the specified
  // printer settings.
  //
  // Parameters:
  // printettings:
  // The printer settings.
  public TextPrintDocument(IPrinting printing, PrinterSettings printettings)
   : base(printing, printettings)
  {
  }
  // Summary:
  // Initializes the printing process.
  //
  // Parameters:
  // editor:
  // The editor instance to print.
  //
  // selection:
  // An indication whether to print the selection only.
  public override void Initialize(ISyntaxEdit editor, bool selection)
  {
   // Syntax settings apply only when Printing is a DevArtTextPrinting with UseSyntax set; any
   // other printing object gets the plain "Text" option page.
   bool uset = Printing is DevArtTextPrinting && ((DevArtTextPrinting)Printing).UseSyntax;
   // The page name also serves as the text type passed to SetCurrentTextType below.
   string optionPageName = uset ? "TextPrint" : "Text";
   IOptionGroup opts = ServiceManager.Options.GetOptionGroup(optionPageName);
   if (opts.GetValue<bool>("PrintTextHeader"))
    Printing.Options = Printing.Options | PrintOptions.UseHeader;
   else
    Printing.Options = Printing.Options & ~PrintOptions.UseHeader;
   if (editor != null)
   {
    // PrintEdit is only set up here; with a null editor the PrintEdit settings below run against
    // whatever the base class already holds.
    base.Initialize(editor, selection);
    if (uset)
    {
     // Keyword colours can only be applied when the print copy is a FileSyntaxEdit; otherwise the
     // highlighting step is skipped.
     FileSyntaxEdit fileEdit = PrintEdit as FileSyntaxEdit;
     if (fileEdit != null)
     {
      fileEdit.SetCurrentTextType(optionPageName);
      fileEdit.UpdateKeywordSetColors(opts.GetValue<System.Collections.Generic.SortedList<string, ColoredElement>>("FontColorsOptions"));
     }
    }
   }

   // Printed output shows every line, so outlining and line separators are switched off.
   PrintEdit.DisplayLines.AllowOutlining = false;
   PrintEdit.LineSeparator.Options &= ~SeparatorOptions.Paint;

   if (opts.GetValue<bool>("PrintLinenumbers"))
    PrintEdit.Gutter.Options |= GutterOptions.PaintLineNumbers;
   else
    PrintEdit.Gutter.Options &= ~GutterOptions.PaintLineNumbers;

   PrintEdit.WhiteSpace.Visible = opts.GetValue<bool>("PrintWhitespace");
  }
 }
}
