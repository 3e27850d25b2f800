// Stand-in for the DevExpress.XtraEditors SpinEdit and ProgressBarControl: a number editor hosting a NumericUpDown, and a progress bar.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class SpinEdit : BaseEdit
  {
    private readonly NumericUpDown box;
    private bool syncing;

    public event EventHandler ValueChanged;

    public SpinEdit()
    {
      SetStyle(ControlStyles.Selectable, false);
      box = new SpinBox(this);
      box.Dock = DockStyle.Fill;
      box.ValueChanged += OnBoxValueChanged;
      box.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
      HookInner(box);
      Controls.Add(box);
      base.EditValue = 0m;
      OnPropertiesChanged();
    }

    protected override Size DefaultSize
    {
      get { return new Size(100, 20); }
    }

    public new RepositoryItemSpinEdit Properties
    {
      get { return (RepositoryItemSpinEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemSpinEdit();
    }

    public decimal Value
    {
      get { return Convert.ToDecimal(EditValue ?? 0m); }
      set { EditValue = value; }
    }

    public override string Text
    {
      get { return box == null ? base.Text : box.Text; }
      set
      {
        decimal number;
        if (box != null && decimal.TryParse(value, out number))
          Value = number;
      }
    }

    public override object EditValue
    {
      get { return base.EditValue; }
      set
      {
        decimal number = value == null ? 0 : Convert.ToDecimal(value);
        base.EditValue = Clamp(number);
        if (box == null || syncing)
          return;
        syncing = true;
        try
        {
          box.Value = Clamp(number);
        }
        finally
        {
          syncing = false;
        }
      }
    }

    private decimal Clamp(decimal number)
    {
      RepositoryItemSpinEdit p = Properties;
      if (p.MaxValue > p.MinValue)
        number = Math.Max(p.MinValue, Math.Min(p.MaxValue, number));
      return p.IsFloatValue ? number : decimal.Truncate(number);
    }

    private void OnBoxValueChanged(object sender, EventArgs e)
    {
      if (!syncing)
      {
        syncing = true;
        try
        {
          EditValue = box.Value;
        }
        finally
        {
          syncing = false;
        }
      }
      if (ValueChanged != null)
        ValueChanged(this, EventArgs.Empty);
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
      RepositoryItemSpinEdit p = Properties;
      bool bounded = p.MaxValue > p.MinValue;
      box.Minimum = bounded ? p.MinValue : decimal.MinValue;
      box.Maximum = bounded ? p.MaxValue : decimal.MaxValue;
      box.DecimalPlaces = p.IsFloatValue ? 2 : 0;
      box.Increment = p.Increment;
      box.ReadOnly = p.ReadOnly;
    }
  }

  /// <summary>The number box of a SpinEdit: its up and down buttons go through the Spin handlers first.</summary>
  internal class SpinBox : NumericUpDown
  {
    private readonly SpinEdit owner;

    public SpinBox(SpinEdit owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// Leaving the box takes the number typed. Mono takes it on leaving only when it counts the text as typed by the user,
    /// and a value set in code whose text did not change leaves the next text change counted as its own: a number typed
    /// and left by Tab was dropped.
    /// </summary>
    protected override void OnLostFocus(EventArgs e)
    {
      ValidateEditText();
      base.OnLostFocus(e);
    }

    public override void UpButton()
    {
      if (!owner.Properties.RaiseSpin(owner, true))
        base.UpButton();
    }

    public override void DownButton()
    {
      if (!owner.Properties.RaiseSpin(owner, false))
        base.DownButton();
    }
  }

  public class ProgressBarControl : BaseEdit
  {
    private readonly ProgressBar bar;

    public event EventHandler PositionChanged;

    public ProgressBarControl()
    {
      bar = new ProgressBar();
      bar.Dock = DockStyle.Fill;
      Controls.Add(bar);
      OnPropertiesChanged();
    }

    public new RepositoryItemProgressBar Properties
    {
      get { return (RepositoryItemProgressBar)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemProgressBar();
    }

    public bool ShowProgressInTaskBar { get; set; }

    public int Position
    {
      get { return bar.Value; }
      set
      {
        int position = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
        if (bar.Value == position)
          return;
        bar.Value = position;
        EditValue = position;
        if (PositionChanged != null)
          PositionChanged(this, EventArgs.Empty);
      }
    }

    public void Increment(int value)
    {
      Position += value;
    }

    public void PerformStep()
    {
      Position += Properties.Step;
    }

    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      if (bar == null)
        return;
      bar.Minimum = Properties.Minimum;
      bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
      bar.Step = Properties.Step;
      bar.Style = Properties.FlowAnimationEnabled ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
    }
  }
}
