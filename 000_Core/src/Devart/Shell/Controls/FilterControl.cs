using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A search box that filters another control: it holds a FilterEdit, raises ApplyFilter a
  /// moment after typing stops (or on UpdateFilter), shows the "n of m" count when ShowCount is
  /// on, and can carry buttons of its own beside the clear button (ButtonClick). Derived
  /// controls filter in OnApplyFilter.
  /// </summary>
  public class FilterControl : ScalableControl
  {
    private readonly FilterEdit edit;

    public FilterControl()
    {
      edit = new FilterEdit();
      edit.Dock = DockStyle.Fill;
      edit.Name = "edFilter";
      edit.ApplyFilter += OnEditApplyFilter;
      edit.ButtonClick += OnEditButtonClick;
      Controls.Add(edit);
      Height = edit.Height;
    }

    /// <summary>Raised with the filter text; the handler fills in the counts.</summary>
    public event EventHandler<ApplyFilterEventArgs> ApplyFilter;

    /// <summary>Raised when a button added with AddButton (or the clear button) is pressed.</summary>
    public event EventHandler<ButtonPressedEventArgs> ButtonClick;

    [DefaultValue(false)]
    public bool ShowCount
    {
      get { return edit.ShowCount; }
      set { edit.ShowCount = value; }
    }

    public BorderStyles EditorBorderStyle
    {
      get { return edit.BorderStyle; }
      set { edit.BorderStyle = value; }
    }

    [DefaultValue(true)]
    public bool EditorAutoHeight
    {
      get { return edit.Properties.AutoHeight; }
      set { edit.Properties.AutoHeight = value; }
    }

    [DefaultValue(false)]
    public bool ReadOnly
    {
      get { return edit.Properties.ReadOnly; }
      set { edit.Properties.ReadOnly = value; }
    }

    public string ToolTip
    {
      get { return edit.ToolTip; }
      set { edit.ToolTip = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string FilterText
    {
      get { return edit.EditValue == null ? string.Empty : Convert.ToString(edit.EditValue); }
      set { edit.EditValue = value; }
    }

    public new bool DoubleBuffered
    {
      get { return base.DoubleBuffered; }
      set { base.DoubleBuffered = value; }
    }

    /// <summary>Adds a button left of the filter's own buttons.</summary>
    public void AddButton(EditorButton button)
    {
      edit.Properties.Buttons.Insert(0, button);
    }

    /// <summary>Filters again with the current text.</summary>
    public void UpdateFilter()
    {
      edit.UpdateFilter();
    }

    /// <summary>Empties the text and shows everything again.</summary>
    public void ClearFilter()
    {
      edit.EditValue = string.Empty;
      edit.UpdateFilter();
    }

    public override void ResetText()
    {
      base.ResetText();
      ClearFilter();
    }

    protected virtual void OnApplyFilter(ApplyFilterEventArgs args)
    {
      if (ApplyFilter != null)
        ApplyFilter(this, args);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      edit.Enabled = Enabled;
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      edit.Focus();
    }

    private void OnEditApplyFilter(object sender, ApplyFilterEventArgs e)
    {
      OnApplyFilter(e);
    }

    private void OnEditButtonClick(object sender, ButtonPressedEventArgs e)
    {
      if (ButtonClick != null)
        ButtonClick(this, e);
    }
  }
}
