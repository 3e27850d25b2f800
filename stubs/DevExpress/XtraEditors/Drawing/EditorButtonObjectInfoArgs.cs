// Stand-in for DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs: the button an editor's press is about.
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Drawing
{
  public class EditorButtonObjectInfoArgs : ObjectInfoArgs
  {
    public EditorButtonObjectInfoArgs(EditorButton button)
    {
      Button = button;
    }

    public EditorButton Button { get; private set; }
  }
}
