using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>A date editor that edits the time of day as well (the restore wizard's point in time).</summary>
  public class DateTimeEdit : DateEdit
  {
    public DateTimeEdit()
    {
      foreach (Control control in Controls)
      {
        DateTimePicker picker = control as DateTimePicker;
        if (picker == null)
          continue;
        DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
        picker.Format = DateTimePickerFormat.Custom;
        picker.CustomFormat = format.ShortDatePattern + " " + format.LongTimePattern;
      }
    }
  }
}
