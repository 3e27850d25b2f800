// Stand-in for the ComboBox editor the studio names in DevExpress.XtraEditors: a combo box edit whose text can
// only be picked from its list.
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
  [ToolboxItem(false)]
  public class ComboBox : ComboBoxEdit
  {
    public ComboBox()
    {
      Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
    }
  }
}
