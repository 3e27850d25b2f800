// Stand-in for DevExpress.XtraEditors.Calendar's CustomDrawDayNumberCellEventArgs: a day cell of a date editor's calendar
// and the appearance it is drawn with.
using System;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Calendar
{
  public class CustomDrawDayNumberCellEventArgs : EventArgs
  {
    public CustomDrawDayNumberCellEventArgs(DateTime date, AppearanceObject style)
    {
      Date = date;
      Style = style;
    }

    public DateTime Date { get; private set; }

    public AppearanceObject Style { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void CustomDrawDayNumberCellEventHandler(object sender, CustomDrawDayNumberCellEventArgs e);
}
