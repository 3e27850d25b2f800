using DevExpress.XtraEditors;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>The studio's number editor with spin buttons.</summary>
  public class DSpinEdit : SpinEdit
  {
    /// <summary>The width the editor asks for in a layout (its width).</summary>
    public int PreferredWidth
    {
      get { return Width; }
      set { Width = value; }
    }
  }
}
