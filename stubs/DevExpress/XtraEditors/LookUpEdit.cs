// Stand-in for DevExpress.XtraEditors.LookUpEdit: a drop-down list of the rows of Properties.DataSource that shows
// each row's DisplayMember and keeps its ValueMember as the edit value (a WinForms ComboBox binds and lists the rows).
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class LookUpEdit : PopupBaseEdit
  {
    public LookUpEdit()
    {
      Box.SelectedIndexChanged += delegate
      {
        if (!UpdatingInner && Box.SelectedIndex >= 0)
          EditValue = string.IsNullOrEmpty(Box.ValueMember) ? Box.SelectedItem : Box.SelectedValue;
      };
    }

    public new RepositoryItemLookUpEdit Properties
    {
      get { return (RepositoryItemLookUpEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemLookUpEdit();
    }

    protected override Control CreateInnerControl()
    {
      return new System.Windows.Forms.ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat, IntegralHeight = false };
    }

    private System.Windows.Forms.ComboBox Box
    {
      get { return (System.Windows.Forms.ComboBox)InnerControl; }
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

    protected override bool ShowsButton(EditorButton button)
    {
      return button.Visible && button.Kind != ButtonPredefines.Combo && button.Kind != ButtonPredefines.DropDown;
    }

    /// <summary>The list binds the settings' rows, display and value members again.</summary>
    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      System.Windows.Forms.ComboBox box = InnerControl as System.Windows.Forms.ComboBox;
      if (box == null)
        return;
      RepositoryItemLookUpEdit p = Properties;
      UpdatingInner = true;
      try
      {
        box.DataSource = null;
        box.DisplayMember = p.DisplayMember ?? string.Empty;
        box.ValueMember = p.ValueMember ?? string.Empty;
        if (p.DataSource is IList || p.DataSource is IListSource)
          box.DataSource = p.DataSource;
        box.MaxDropDownItems = Math.Max(1, p.DropDownRows);
      }
      finally
      {
        UpdatingInner = false;
      }
      SyncInnerFromValue();
    }

    /// <summary>The row whose value is the edit value is chosen; none when no row has it.</summary>
    protected override void SyncInnerFromValue()
    {
      System.Windows.Forms.ComboBox box = InnerControl as System.Windows.Forms.ComboBox;
      if (box == null || box.DataSource == null)
        return;
      UpdatingInner = true;
      try
      {
        if (EditValue == null)
          box.SelectedIndex = -1;
        else if (string.IsNullOrEmpty(box.ValueMember))
          box.SelectedItem = EditValue;
        else
          box.SelectedValue = EditValue;
      }
      finally
      {
        UpdatingInner = false;
      }
    }

    protected override void OnInnerTextChanged()
    {
      OnTextChanged(EventArgs.Empty);
    }
  }
}
