/*
 * Prints a text editor's content using print settings read from the "Text" option group.
 * TextEditorPrinting wraps the base print run with editor calls: one before, one after a
 * successful print, and one always at the end. It also flags the run so that print edits created
 * meanwhile are passed "TextPrint". Its CreatePrintDocument supplies TextEditorPrintDocument,
 * whose Initialize applies the header, line number and whitespace options.
 */
using System;
using System.Drawing.Text;
using System.Drawing.Printing;
using Devart.Shell;
using Devart.Shell.Controls;
using System.Windows.Forms;
using VelneNo.Syntax;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.Exceptions;

namespace FH
{
	internal class TextEditorPrintDocument : EditorPrintDocument
	{
		public TextEditorPrintDocument(IPrinting owner, PrinterSettings settings) : base(owner, settings) {}

		public override void Initialize(ISyntaxEdit printEdit, bool clearExisting)
		{
			// The header flag is set or cleared on every call, so the stored option always
			// overrides whatever the previous print left on Printing.
			if ((bool)ServiceManager.Options.GetValue("Text", "PrintTextHeader"))
				Printing.Options |= PrintOptions.UseHeader;
      else
				Printing.Options &= ~PrintOptions.UseHeader;
			// With a null printEdit the base setup is skipped, and the existing PrintEdit is
			// reconfigured as it stands.
			if (printEdit != null)
				base.Initialize(printEdit, clearExisting);
			((ICollapsable)PrintEdit.DisplayLines).AllowOutlining = false;
			PrintEdit.LineSeparator.Options &= ~SeparatorOptions.Enabled;
			if ((bool)ServiceManager.Options.GetValue("Text", "PrintLinenumbers"))
				PrintEdit.Gutter.Options |= GutterOptions.PaintLineNumbers;
			else
				PrintEdit.Gutter.Options &= ~GutterOptions.PaintLineNumbers;
			PrintEdit.WhiteSpace.Visible = (bool)ServiceManager.Options.GetValue("Text", "PrintWhitespace");
		}
	}

	internal class TextEditorPrinting : Printing
	{
		private Jz textEdit;
		private bool isPrinting;

		public TextEditorPrinting(Jz textEdit) : base(textEdit)
		{
			this.textEdit = textEdit;
			AllowedOptions = PrintOptions.LineNumbers | PrintOptions.PageNumbers | PrintOptions.WordWrap | PrintOptions.PrintSelection | PrintOptions.UseColors | PrintOptions.UseHeader | PrintOptions.DisplayProgress;
      Options = ~(PrintOptions)186;
			PrintDialog.ShowHelp = false;
		}

    public override ISyntaxEdit OnCreatePrintEdit()
    {
      Jz edit = (Jz)base.OnCreatePrintEdit();
      // isPrinting is true only while Print runs, so only edits created during a print are passed
      // "TextPrint".
      if (isPrinting)
        edit.UiR("TextPrint");
      return edit;
    }

    public override void Print()
		{
			isPrinting = true; 
			textEdit.ypx();
			try
			{
				base.Print();
				textEdit.dp7();
			}
			catch (NullReferenceException)
			{
				// The exception is swallowed only when PrintDocument is null; otherwise it
				// propagates. In both cases dp7 is skipped.
				if (PrintDocument != null)
					throw;
			}
			finally
			{
				// Runs whether printing succeeded, threw or was swallowed, pairing with the ypx
				// call made before the try.
				textEdit.epO();
				isPrinting = false;
			}
		}

    protected override EditorPrintDocument CreatePrintDocument(PrinterSettings printerSettings)
		{
			return new TextEditorPrintDocument(this, printerSettings);
		}
	}
}
