// Stand-in for the DevExpress.XtraEditors.Drawing painters and their drawing arguments.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraEditors.Drawing
{
  public class ControlGraphicsInfoArgs : ObjectInfoArgs
  {
    public ControlGraphicsInfoArgs(GraphicsCache cache, Control control, Rectangle bounds) : base(cache)
    {
      Control = control;
      Bounds = bounds;
      BaseControl baseControl = control as BaseControl;
      Appearance = baseControl == null ? new AppearanceObject() : baseControl.Appearance;
    }

    public Control Control { get; private set; }

    public AppearanceObject Appearance { get; private set; }

    public object ViewInfo { get; set; }
  }

  public class BaseControlPainter
  {
    /// <summary>Draws the control: its background and its border.</summary>
    public virtual void Draw(ControlGraphicsInfoArgs info)
    {
      DrawContent(info);
      DrawBorder(info);
    }

    protected virtual void DrawContent(ControlGraphicsInfoArgs info)
    {
      DrawText(info);
    }

    /// <summary>Draws the text of the control; the hosted control of an editor draws its own.</summary>
    protected virtual void DrawText(ControlGraphicsInfoArgs info)
    {
    }

    protected virtual void DrawBorder(ControlGraphicsInfoArgs info)
    {
      BaseControl control = info.Control as BaseControl;
      if (control != null && control.BorderStyle == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder)
        return;
      ControlPaint.DrawBorder(info.Graphics, info.Bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
    }
  }

  public class BaseEditPainter : BaseControlPainter
  {
  }

  public class TextEditPainter : BaseEditPainter
  {
  }

  public class ButtonEditPainter : TextEditPainter
  {
  }

  public class MemoEditPainter : TextEditPainter
  {
  }
}
