/*
 * Five node states numbered 0 to 4, with Value as the zero default.
 */
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
  # region ServerInfoNodeType enum

  public enum ServerInfoNodeType
  {
    Value = 0,
    Active = 1,
    NotActive = 2,
    NotVisible = 3,
    Splash = 4
  }

  #endregion
}
