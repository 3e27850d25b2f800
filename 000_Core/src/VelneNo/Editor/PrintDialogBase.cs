using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The print options dialog of the editor's print manager (EditorPrintManager.GetPageDialog):
  /// it is given the options in force, the options that may be chosen and the document's name,
  /// shown, and read back with GetOptions when it closes with OK. DefaultPageDialog is the
  /// dialog used when none is set.
  /// </summary>
  internal abstract class PrintDialogBase : Form
  {
    private PrintOptions options;
    private PrintOptions allowedOptions;
    private string documentName = string.Empty;

    public virtual PrintOptions GetOptions()
    {
      return options;
    }

    public virtual void SetOptions(PrintOptions value)
    {
      options = value;
    }

    public PrintOptions GetAllowedOptions()
    {
      return allowedOptions;
    }

    public virtual void SetAllowedOptions(PrintOptions value)
    {
      allowedOptions = value;
    }

    public string GetDocumentName()
    {
      return documentName;
    }

    public virtual void SetDocumentName(string value)
    {
      documentName = value ?? string.Empty;
    }
  }
}
