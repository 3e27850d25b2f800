/*
 * A tooltip item for one name/value pair. It keeps both strings, hands them to
 * PropertyItemViewInfo for layout, and draws them with PropertyItemPainter.
 */
using System.Drawing;
using Devart.ComponentModel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  public class ToolTipPropertyItem : ToolTipItem, IToolTipDiagramItem
  {
    private readonly string propertyName;
    private readonly string propertyValue;

    public ToolTipPropertyItem(string name, string value)
    {
      // Both name and value must be non-empty.
      Argument.VerifyNotNullOrEmpty(name, nameof(name));
      Argument.VerifyNotNullOrEmpty(value, nameof(value));
      propertyName = name;
      propertyValue = value;
      // The base item holds this joined Text, but painting uses the separate name and value.
      Text = name + " " + value;
    }

    public Rectangle Bounds
    {
      get
      {
        return ViewInfo.Bounds;
      }
      set
      {
        ViewInfo.Bounds = value;
        ViewInfo.TextBounds = value;
      }
    }

    protected override BaseToolTipItem Clone()
    {
      // Returns this same instance, so a cloned tooltip shares the item and its view info.
      return this;
    }

    protected override ObjectPainter CreatePainter()
    {
      return new PropertyItemPainter();
    }

    protected override BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new PropertyItemViewInfo(this, propertyName, propertyValue);
    }
  }
}
