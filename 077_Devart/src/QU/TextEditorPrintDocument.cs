using VelneNo.Editor;
using System.Drawing.Printing;
using Devart.Shell;

namespace QU
{
  /// <summary>
  /// Document that is used to print text.
  /// </summary>
  internal class TextEditorPrintDocument : EditorPrintDocument
  {
    #region Constructor
    /// <summary>
    /// Initializes a new instance of the TextEditorPrintDocument class.
    /// </summary>
    public TextEditorPrintDocument(IPrinting printing, PrinterSettings settings) :
        base(printing, settings)
    {
    }
    #endregion

    #region Methods

    #region Initialize
    /// <summary>
    /// Initializes this document with the specified EditControl as a source.
    /// </summary>
    /// <param name="control">The specified EditControl that is used as source.</param>
    public override void Initialize(ISyntaxEdit control, bool selected)
    {
      // The header flag is set on the shared printing options even when no control is given.
      if ((bool)ServiceManager.Options.GetValue("Text", "PrintTextHeader"))
        this.Printing.Options |= PrintOptions.UseHeader;
      else
        this.Printing.Options &= ~PrintOptions.UseHeader;


      if (control != null)
        base.Initialize(control, selected);

      // Outlining and line separators are always off on paper, whatever the on-screen editor
      // shows.
      PrintEdit.DisplayLines.AllowOutlining = false;
      PrintEdit.LineSeparator.Options &= ~SeparatorOptions.PaintSeparator;

      // Options are read again on every Initialize, so each print uses the latest saved choices.
      if ((bool)ServiceManager.Options.GetValue("Text", "PrintLinenumbers"))
        PrintEdit.Gutter.Options |= GutterOptions.PaintLineNumbers;
      else
        PrintEdit.Gutter.Options &= ~GutterOptions.PaintLineNumbers;
      PrintEdit.WhiteSpace.Visible = (bool)ServiceManager.Options.GetValue("Text", "PrintWhitespace");
    }
    #endregion

    #endregion


  }

}
