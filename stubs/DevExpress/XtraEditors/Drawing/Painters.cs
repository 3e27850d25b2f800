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

    public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get; set; }

    /// <summary>Whether the control is drawn on a glass (composited) frame, where text needs the glass text painter.</summary>
    public bool IsDrawOnGlass { get; set; }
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

  /// <summary>The painter of a check editor (the stand-in's check editors draw through WinForms).</summary>
  public class CheckEditPainter : BaseEditPainter
  {
  }

  public class TextEditPainter : BaseEditPainter
  {
    /// <summary>Whether the colours of a laid out HTML string follow the editor's appearance before it is drawn.</summary>
    protected virtual bool ShouldUpdateStringInfoAppearanceColors
    {
      get { return true; }
    }

    /// <summary>Draws the display text in the text box bounds; HTML text goes through the string painter.</summary>
    protected override void DrawText(ControlGraphicsInfoArgs info)
    {
      DevExpress.XtraEditors.ViewInfo.TextEditViewInfo viewInfo = info.ViewInfo as DevExpress.XtraEditors.ViewInfo.TextEditViewInfo;
      if (viewInfo == null || !viewInfo.AllowDrawText || viewInfo.AllowMaskBox)
        return;
      if (viewInfo.AllowHtmlString)
      {
        DevExpress.Utils.Text.StringInfo stringInfo = DevExpress.Utils.Text.StringPainter.Default.Calculate(info.Graphics, viewInfo.PaintAppearance, viewInfo.PaintAppearance.GetTextOptions(), viewInfo.DisplayText, viewInfo.MaskBoxRect, null, viewInfo.GetHtmlContext());
        DevExpress.Utils.Text.StringPainter.Default.DrawString(info.Cache, stringInfo);
      }
      else
      {
        viewInfo.PaintAppearance.DrawString(info.Cache, viewInfo.DisplayText, viewInfo.MaskBoxRect);
      }
    }
  }

  public class ButtonEditPainter : TextEditPainter
  {
  }

  public class MemoEditPainter : TextEditPainter
  {
  }

  public class ImageComboBoxEditPainter : ButtonEditPainter
  {
  }

  /// <summary>The painter an editor kind's registration names for a progress bar (the stand-in's bar draws itself).</summary>
  public class ProgressBarPainter : BaseEditPainter
  {
  }
}
