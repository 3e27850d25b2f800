// Stand-in for the DevExpress.XtraEditors DateEdit: a date editor hosting a DateTimePicker; its EditValue is the date.
// The picker draws its own calendar, so DrawItem is not raised for its day cells.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Calendar;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
  public class RepositoryItemDateEdit : RepositoryItemPopupBase
  {
    /// <summary>The settings of the time part of the drop-down calendar.</summary>
    public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();

    public bool ShowClear { get; set; }

    public DefaultBoolean VistaDisplayMode { get; set; }
  }
}

namespace DevExpress.XtraEditors
{
  public class DateEdit : BaseEdit
  {
    private readonly DateTimePicker picker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };
    private bool syncing;

    public event CustomDrawDayNumberCellEventHandler DrawItem;

    public DateEdit()
    {
      picker.ValueChanged += OnPickerValueChanged;
      HookInner(picker);
      Controls.Add(picker);
      SetEditValueCore(picker.Value.Date);
    }

    public new RepositoryItemDateEdit Properties
    {
      get { return (RepositoryItemDateEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemDateEdit();
    }

    protected override Size DefaultSize
    {
      get { return new Size(100, 20); }
    }

    /// <summary>The edited date; DateTime.MinValue when the value is empty.</summary>
    public DateTime DateTime
    {
      get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
      set { EditValue = value; }
    }

    protected override void OnEditValueChanged()
    {
      if (EditValue is DateTime)
      {
        syncing = true;
        DateTime value = (DateTime)EditValue;
        picker.Value = value < picker.MinDate ? picker.MinDate : value > picker.MaxDate ? picker.MaxDate : value;
        syncing = false;
      }
      base.OnEditValueChanged();
    }

    protected override void OnEditValueRejected()
    {
      syncing = true;
      if (EditValue is DateTime)
        picker.Value = (DateTime)EditValue;
      syncing = false;
    }

    private void OnPickerValueChanged(object sender, EventArgs e)
    {
      if (!syncing)
        EditValue = picker.Value;
    }
  }
}
