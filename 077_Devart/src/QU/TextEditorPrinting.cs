/*
 * Adapts editor printing for a TextEditor: CreatePrintDocument supplies a TextEditorPrintDocument,
 * and Print raises a flag so that any print edit created during the job is initialized from the
 * "TextPrint" shared settings. The owning editor stays in update mode for the whole job.
 */
using System;
using System.Drawing.Printing;
using Devart.Shell;
using VelneNo.Editor;

namespace QU
{
  internal class TextEditorPrinting : VelneNo.Editor.Printing
  {

    public TextEditorPrinting(TextEditor owner)
        : base(owner)
    {
      this.owner = owner;
      AllowedOptions = PrintOptions.LineNumbers | PrintOptions.PageNumbers |
          PrintOptions.WordWrap | PrintOptions.PrintSelection | PrintOptions.UseColors | PrintOptions.UseHeader | PrintOptions.DisplayProgress;
      Options = (PrintOptions)(-187);
      this.PrintDialog.ShowHelp = false;
    }

    public override ISyntaxEdit OnCreatePrintEdit()
    {
      TextEditor result = (TextEditor)base.OnCreatePrintEdit();
      if (settingsChanged)
        result.InitFromSharedSettings("TextPrint");
      return result;
    }

    public override void Print()
    {
      // Must be set before base.Print so OnCreatePrintEdit, called during printing, sees it;
      // finally clears it so later edits skip the shared settings.
      settingsChanged = true;
      owner.BeginUpdate();
      try
      {
        base.Print();
        // Reached only when base.Print returns normally.
        owner.ApplySettings();
      }
      catch (NullReferenceException)
      {
        // A NullReferenceException is swallowed only when no print document exists; otherwise it
        // propagates.
        if (PrintDocument != null)
          throw;
      }
      finally
      {
        owner.EndUpdate();
        settingsChanged = false;
      }
    }

    protected override EditorPrintDocument CreatePrintDocument(PrinterSettings printerSettings)
    {
      return new TextEditorPrintDocument(this, printerSettings);
    }

    private bool settingsChanged = false;
    private TextEditor owner;
  }

}
