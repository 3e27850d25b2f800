using System.Drawing.Printing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>The edit control's printing under its property API (077: edit.Printing).</summary>
  internal interface IPrinting : IGdPrinter
  {
    PrintOptions Options { get; set; }

    PrintOptions AllowedOptions { get; set; }

    HeaderFooterInfo Header { get; set; }

    HeaderFooterInfo Footer { get; set; }

    PrintDocument PrintDocument { get; }

    PrinterSettings PrinterSettings { get; }

    PrintDialog PrintDialog { get; }

    ISyntaxEdit OnCreatePrintEdit();

    void Print();

    DialogResult ExecutePrintDialog(IWin32Window owner);

    DialogResult ShowPageSetupDialog();
  }
}
