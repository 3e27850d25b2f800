// Stand-in for the DevExpress.XtraEditors CheckEdit: a check box or, in the radio style, a radio button of a group.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public abstract class BaseCheckEdit : BaseEdit
  {
    /// <summary>Raised when the check state changes.</summary>
    public event EventHandler CheckedChanged;

    public abstract bool Checked { get; set; }

    protected void RaiseCheckedChanged()
    {
      if (CheckedChanged != null)
        CheckedChanged(this, EventArgs.Empty);
    }
  }

  public class CheckEdit : BaseCheckEdit
  {
    private readonly CheckBox box;

    /// <summary>Whether a layout control sizes the editor to its text (a layout setting; the editor keeps its own size).</summary>
    public bool AutoSizeInLayoutControl { get; set; }
    private bool syncing;

    public event EventHandler CheckStateChanged;

    public CheckEdit()
    {
      SetStyle(ControlStyles.Selectable, false);
      box = new CheckBox();
      box.Dock = DockStyle.Fill;
      box.AutoEllipsis = true;
      box.CheckStateChanged += OnBoxCheckStateChanged;
      box.Click += OnBoxClick;
      HookInner(box);
      Controls.Add(box);
      base.EditValue = false;
      OnPropertiesChanged();
    }

    protected override Size DefaultSize
    {
      get { return new Size(75, 19); }
    }

    public new RepositoryItemCheckEdit Properties
    {
      get { return (RepositoryItemCheckEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemCheckEdit();
    }

    public override string Text
    {
      get { return Properties.Caption; }
      set { Properties.Caption = value; }
    }

    public override bool Checked
    {
      get { return box.CheckState == CheckState.Checked; }
      set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
    }

    public CheckState CheckState
    {
      get { return box.CheckState; }
      set { box.CheckState = value; }
    }

    public override object EditValue
    {
      get { return base.EditValue; }
      set
      {
        base.EditValue = value;
        if (box == null || syncing)
          return;
        syncing = true;
        try
        {
          box.CheckState = Equals(value, Properties.ValueChecked) || (value is bool && (bool)value) ? CheckState.Checked
            : value == null && Properties.AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
        }
        finally
        {
          syncing = false;
        }
      }
    }

    /// <summary>A radio check clears the others of its group; clicking a checked radio keeps it checked.</summary>
    private void OnBoxClick(object sender, EventArgs e)
    {
      if (Properties.CheckStyle == CheckStyles.Radio && !box.Checked)
        box.Checked = true;
    }

    private void OnBoxCheckStateChanged(object sender, EventArgs e)
    {
      if (!syncing)
      {
        syncing = true;
        try
        {
          EditValue = box.CheckState == CheckState.Checked ? Properties.ValueChecked : box.CheckState == CheckState.Unchecked ? Properties.ValueUnchecked : null;
        }
        finally
        {
          syncing = false;
        }
      }
      if (box.Checked && Properties.CheckStyle == CheckStyles.Radio && Parent != null)
        foreach (Control sibling in Parent.Controls)
        {
          CheckEdit other = sibling as CheckEdit;
          if (other != null && other != this && other.Properties.CheckStyle == CheckStyles.Radio && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex)
            other.Checked = false;
        }
      Properties.RaiseCheckedChanged(this, EventArgs.Empty);
      RaiseCheckedChanged();
      if (CheckStateChanged != null)
        CheckStateChanged(this, EventArgs.Empty);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      if (box != null && !box.Focused)
        box.Focus();
    }

    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      if (box == null)
        return;
      box.Text = Properties.Caption;
      box.ThreeState = Properties.AllowGrayed;
      box.AutoCheck = !Properties.ReadOnly;
      if (Properties.Appearance.IsFontSet)
        box.Font = Properties.Appearance.Font;
      if (!Properties.Appearance.ForeColor.IsEmpty)
        box.ForeColor = Properties.Appearance.ForeColor;
      box.CheckAlign = Properties.GlyphAlignment == DevExpress.Utils.HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
      if (Properties.AutoWidth)
        Width = box.PreferredSize.Width;
    }

    protected override bool ProcessMnemonic(char charCode)
    {
      if (Enabled && Visible && IsMnemonic(charCode, Properties.Caption))
      {
        box.Focus();
        box.Checked = Properties.CheckStyle == CheckStyles.Radio || !box.Checked;
        return true;
      }
      return base.ProcessMnemonic(charCode);
    }
  }
}
