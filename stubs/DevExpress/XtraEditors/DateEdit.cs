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
    public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();

    public override BaseEdit CreateEditor()
    {
      return new DateEdit();
    }

    public bool ShowClear { get; set; }

    public DefaultBoolean VistaDisplayMode { get; set; }
  }
}

namespace DevExpress.XtraEditors.Repository
{
  /// <summary>The settings of a time editor.</summary>
  public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
  {
  }
}

namespace DevExpress.XtraEditors
{
  public class DateEdit : BaseEdit
  {
    private readonly DateTimePicker picker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };
    private bool syncing;

    public event CustomDrawDayNumberCellEventHandler DrawItem;

    /// <summary>Raised when the picker's calendar closes; a handler may change the value taken or refuse it.</summary>
    public event DevExpress.XtraEditors.Controls.CloseUpEventHandler CloseUp
    {
      add { Properties.CloseUp += value; }
      remove { Properties.CloseUp -= value; }
    }

    public DateEdit()
    {
      picker.ValueChanged += OnPickerValueChanged;
      picker.CloseUp += OnPickerCloseUp;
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

    /// <summary>A mask (a date and time format, standard or custom) is the picker's format.</summary>
    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      string mask = Properties.Mask.EditMask;
      if (string.IsNullOrEmpty(mask))
        return;
      System.Globalization.DateTimeFormatInfo format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
      picker.Format = DateTimePickerFormat.Custom;
      picker.CustomFormat = mask == "G" ? format.ShortDatePattern + " " + format.LongTimePattern : mask == "g" ? format.ShortDatePattern + " " + format.ShortTimePattern
        : mask == "d" ? format.ShortDatePattern : mask == "D" ? format.LongDatePattern : mask == "t" ? format.ShortTimePattern : mask == "T" ? format.LongTimePattern : mask;
    }

    protected override void OnEditValueRejected()
    {
      syncing = true;
      if (EditValue is DateTime)
        picker.Value = (DateTime)EditValue;
      syncing = false;
    }

    private void OnPickerCloseUp(object sender, EventArgs e)
    {
      var args = new DevExpress.XtraEditors.Controls.CloseUpEventArgs(picker.Value, true);
      Properties.RaiseCloseUp(this, args);
      if (args.AcceptValue)
        EditValue = args.Value;
    }

    private void OnPickerValueChanged(object sender, EventArgs e)
    {
      if (!syncing)
        EditValue = picker.Value;
    }
  }
}
