/*
 * Sets up a print job for plain-text editors from the "Text" options group: header, line numbers
 * and whitespace follow stored settings, while outlining and line-separator painting are turned
 * off.
 */
using System.Drawing.Printing;
using VelneNo.Editor;
using Devart.Shell;

namespace G1
{
	#region TextPrintDocument

	class TextPrintDocument : EditorPrintDocument
	{
		#region Constructor

		public TextPrintDocument(IPrinting view, PrinterSettings settings) :
			base(view, settings)
		{

		}

		#endregion // Constructor

		#region Public methods

		public override void Initialize(ISyntaxEdit edit,
			bool attachDocument)
		{

			// The header flag is set before base initialization, so it applies even when no editor
			// is given.
			if ((bool) ServiceManager.Options.GetValue("Text", "PrintTextHeader"))
				Printing.Options |= PrintOptions.UseHeader;
			else
				Printing.Options &= ~PrintOptions.UseHeader;

			// A null editor skips base setup, yet PrintEdit below is still configured.
			if (edit != null)
				base.Initialize(edit, attachDocument);

			PrintEdit.DisplayLines.AllowOutlining = false;

			PrintEdit.LineSeparator.Options &= ~SeparatorOptions.PaintSeparator;

			if ((bool) ServiceManager.Options.GetValue("Text", "PrintLinenumbers"))
				PrintEdit.Gutter.Options |= GutterOptions.PaintLineNumbers;
			else
				PrintEdit.Gutter.Options &= ~GutterOptions.PaintLineNumbers;

			PrintEdit.WhiteSpace.Visible = (bool) ServiceManager.Options.
				GetValue("Text", "PrintWhitespace");
		}

		#endregion // Public methods
	}

	#endregion // TextPrintDocument
}
