using System.Drawing.Printing;

namespace VelneNo.Editor
{
  internal partial class EditorPrintManager
  {
    /// <summary>Makes the document that prints (077's CustomPrinting makes its own).</summary>
    protected virtual EditorPrintDocument CreatePrintDocument(PrinterSettings settings)
    {
      return new EditorPrintDocument(this, settings);
    }
  }
}
