// Stand-in for the DevExpress XtraEditors.DXErrorProvider: the error provider that marks invalid editors, built on
// the Windows Forms ErrorProvider.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
  public enum ErrorType
  {
    None,
    Default,
    Information,
    Warning,
    Critical
  }

  public class DXErrorProvider : ErrorProvider
  {
    public DXErrorProvider()
    {
    }

    public DXErrorProvider(IContainer container) : base(container)
    {
    }

    public void SetError(Control control, string text, ErrorType errorType)
    {
      SetError(control, errorType == ErrorType.None ? string.Empty : text);
    }
  }
}
