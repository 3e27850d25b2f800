using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A group box whose caption is a check box: the controls in the group are enabled only while it is checked
  /// (the schema export page's compression and auto delete groups).
  /// </summary>
  public class CheckGroupControl : GroupControl
  {
    private readonly CheckBox checkBox;

    public CheckGroupControl()
    {
      checkBox = new CheckBox();
      checkBox.AutoSize = true;
      checkBox.Location = new System.Drawing.Point(4, 1);
      checkBox.CheckedChanged += OnCheckBoxCheckedChanged;
      Controls.Add(checkBox);
      UpdateChildren();
    }

    public event EventHandler CheckedChanged;

    /// <summary>The check box in the group's caption.</summary>
    public CheckBox CheckEdit
    {
      get { return checkBox; }
    }

    /// <summary>Whether the caption's check box may be changed.</summary>
    public bool CheckEditEnabled
    {
      get { return checkBox.Enabled; }
      set { checkBox.Enabled = value; }
    }

    /// <summary>The look of the caption's check box, as the designer sets it.</summary>
    public DevExpress.XtraEditors.Controls.CheckStyles CheckStyle { get; set; }

    [DefaultValue(false)]
    public bool Checked
    {
      get { return checkBox.Checked; }
      set { checkBox.Checked = value; }
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      checkBox.Text = Text;
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      if (e.Control != checkBox)
        e.Control.Enabled = Checked;
    }

    private void OnCheckBoxCheckedChanged(object sender, EventArgs e)
    {
      UpdateChildren();
      EventHandler handler = CheckedChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    private void UpdateChildren()
    {
      foreach (Control control in Controls)
        if (control != checkBox)
          control.Enabled = checkBox.Checked;
    }
  }
}
