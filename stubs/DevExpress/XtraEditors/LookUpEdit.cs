// Stand-in for the DevExpress.XtraEditors LookUpEdit: a drop-down list of the rows of Properties.DataSource,
// showing their DisplayMember; the chosen row's ValueMember (or the row itself) is the editor's value.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class LookUpEdit : PopupBaseEdit
  {
    public LookUpEdit()
    {
      System.Windows.Forms.ComboBox box = Box;
      box.DropDownStyle = ComboBoxStyle.DropDownList;
      box.SelectedIndexChanged += delegate
      {
        if (!UpdatingInner)
          EditValue = box.SelectedIndex < 0 ? null : (string.IsNullOrEmpty(Properties.ValueMember) ? box.SelectedItem : box.SelectedValue);
      };
      box.DropDown += delegate
      {
        CancelEventArgs args = new CancelEventArgs();
        Properties.RaiseQueryPopUp(this, args);
        if (args.Cancel)
          BeginInvoke(new MethodInvoker(ClosePopup));
      };
    }

    public new RepositoryItemLookUpEdit Properties
    {
      get { return (RepositoryItemLookUpEdit)base.Properties; }
    }

    /// <summary>The index of the chosen row in the data source; -1 when none is chosen.</summary>
    public int ItemIndex
    {
      get { return Box.SelectedIndex; }
      set { Box.SelectedIndex = value < Box.Items.Count ? value : -1; }
    }

    public override bool IsPopupOpen
    {
      get { return Box.DroppedDown; }
    }

    public override void ShowPopup()
    {
      Box.DroppedDown = true;
    }

    public override void ClosePopup()
    {
      Box.DroppedDown = false;
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemLookUpEdit();
    }

    protected override Control CreateInnerControl()
    {
      return new System.Windows.Forms.ComboBox { FlatStyle = FlatStyle.Flat, IntegralHeight = false };
    }

    private System.Windows.Forms.ComboBox Box
    {
      get { return (System.Windows.Forms.ComboBox)InnerControl; }
    }

    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      System.Windows.Forms.ComboBox box = Box;
      if (box == null || ReferenceEquals(box.DataSource, Properties.DataSource))
        return;
      UpdatingInner = true;
      try
      {
        box.DataSource = Properties.DataSource;
        if (!string.IsNullOrEmpty(Properties.DisplayMember))
          box.DisplayMember = Properties.DisplayMember;
        if (!string.IsNullOrEmpty(Properties.ValueMember))
          box.ValueMember = Properties.ValueMember;
      }
      finally
      {
        UpdatingInner = false;
      }
      SyncInnerFromValue();
    }

    protected override void SyncInnerFromValue()
    {
      System.Windows.Forms.ComboBox box = Box;
      if (box == null || box.DataSource == null)
        return;
      UpdatingInner = true;
      try
      {
        if (EditValue == null)
          box.SelectedIndex = -1;
        else if (!string.IsNullOrEmpty(Properties.ValueMember))
          box.SelectedValue = EditValue;
        else
          box.SelectedItem = EditValue;
      }
      finally
      {
        UpdatingInner = false;
      }
    }
  }
}
