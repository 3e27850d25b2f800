using System.Drawing.Printing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit control's printing under its property API, on 080's EditorPrintManager: the
  /// print control is made by <see cref="OnCreatePrintEdit"/> and set up by the document's
  /// Initialize. 077's CustomPrinting derives from it.
  /// </summary>
  internal class Printing : EditorPrintManager, IPrinting
  {
    private readonly ISyntaxEdit owner;

    public Printing(ISyntaxEdit owner)
      : base((EditorHost2)owner)
    {
      this.owner = owner;
      AddRenderRequested(OnRenderRequested);
    }

    public ISyntaxEdit Owner
    {
      get { return owner; }
    }

    public PrintOptions Options
    {
      get { return GetFlags(); }
      set { SetFlags(value); }
    }

    /// <summary>The options the print options dialog offers.</summary>
    public PrintOptions AllowedOptions
    {
      get { return GetSecondaryFlags(); }
      set { SetSecondaryFlags(value); }
    }

    public HeaderFooterInfo Header
    {
      get { return GetHeaderInfo(); }
      set { SetHeaderInfo(value); }
    }

    public HeaderFooterInfo Footer
    {
      get { return GetFooterInfo(); }
      set { SetFooterInfo(value); }
    }

    public PrintDocument PrintDocument
    {
      get { return GetPrintDocument(); }
    }

    public PrinterSettings PrinterSettings
    {
      get { return GetPrinterSettings(); }
    }

    public PrintDialog PrintDialog
    {
      get { return GetPrintDialog(); }
    }

    /// <summary>Makes the control that renders the pages: a new control of the owner's kind.</summary>
    public virtual ISyntaxEdit OnCreatePrintEdit()
    {
      SyntaxEdit edit = owner as SyntaxEdit;
      return edit != null ? edit.CreateSyntaxEdit() : new SyntaxEdit();
    }

    /// <summary>Prints the owner's text with the current settings.</summary>
    public virtual void Print()
    {
      EditorPrintDocument document = (EditorPrintDocument)GetPrintDocument();
      document.Initialize(owner, false);
      document.Print();
    }

    /// <summary>Sets the document up (counting its pages) and shows the print dialog.</summary>
    public virtual DialogResult ExecutePrintDialog(IWin32Window dialogOwner)
    {
      ((EditorPrintDocument)GetPrintDocument()).Initialize(owner, true);
      try
      {
        return GetPrintDialog().ShowDialog(dialogOwner);
      }
      catch (InvalidPrinterException)
      {
        throw;
      }
      catch
      {
        return DialogResult.Cancel;
      }
    }

    private void OnRenderRequested(object sender, RenderRequestedEventArgs e)
    {
      e.Renderer = OnCreatePrintEdit() as SyntaxEditor;
    }
  }
}
