using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// The check box editor of the DDL options grid's "active" column. One editor serves every row:
  /// the grid sets Enabled for the row whose cell it paints.
  /// </summary>
  public class DdlOptionsCheckEdit : RepositoryItemCheckEdit
  {
    private bool enabled = true;

    /// <summary>The options control whose grid the editor serves.</summary>
    public Control Owner { get; private set; }

    public void Initialize(Control owner)
    {
      Owner = owner;
    }

    /// <summary>Whether the check box of the row painted now is enabled (its option applies).</summary>
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }
  }
}
