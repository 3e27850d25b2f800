// Stand-in for the DevExpress XtraVerticalGrid.Rows row classes: a row and the properties (caption, tooltip,
// bound field) it is shown with.
using System;

namespace DevExpress.XtraVerticalGrid.Rows
{
  public class RowProperties
  {
    public string Caption { get; set; }

    public string ToolTip { get; set; }

    public string FieldName { get; set; }

    public BaseRow Row { get; internal set; }

    /// <summary>The caption shown: the set caption, else the bound field's name.</summary>
    protected virtual string GetTextCaption()
    {
      return string.IsNullOrEmpty(Caption) ? (FieldName ?? string.Empty) : Caption;
    }

    /// <summary>The tooltip shown: the set tooltip, else the caption.</summary>
    protected virtual string GetTextToolTip()
    {
      return string.IsNullOrEmpty(ToolTip) ? GetTextCaption() : ToolTip;
    }
  }

  public class PGridRowProperties : RowProperties
  {
  }

  public abstract class BaseRow
  {
    private RowProperties properties;

    public RowProperties Properties
    {
      get
      {
        if (properties == null)
        {
          properties = CreateRowProperties();
          properties.Row = this;
        }
        return properties;
      }
    }

    public bool Visible { get; set; } = true;

    protected abstract RowProperties CreateRowProperties();
  }

  public class EditorRow : BaseRow
  {
    protected override RowProperties CreateRowProperties()
    {
      return new RowProperties();
    }
  }

  public class PGridEditorRow : EditorRow
  {
    protected override RowProperties CreateRowProperties()
    {
      return new PGridRowProperties();
    }
  }
}
