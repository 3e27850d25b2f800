// Stand-in for the DevExpress XtraBars ToolbarFormPainter: the painter of a toolbar form's title bar; it places and draws the
// form's icon. The rest of the frame is drawn by the system, so it handles no window message itself.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Skins.XtraForm;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraBars.ToolbarForm
{
  public class ToolbarFormPainter : FormPainter
  {
    public ToolbarFormPainter(Control owner, ISkinProvider provider) : base(owner, provider)
    {
    }

    /// <summary>The horizontal scale of the owner's screen against 96 dpi.</summary>
    protected float ScaleFactorHorz
    {
      get
      {
        if (Owner == null || !Owner.IsHandleCreated)
          return 1f;
        using (Graphics g = Owner.CreateGraphics())
          return g.DpiX / 96f;
      }
    }

    protected virtual Size GetIconSize()
    {
      return SystemInformation.SmallIconSize;
    }

    /// <summary>Where the icon stands: at the left of the title bar, centred in its height; empty for a form without an icon.</summary>
    public Rectangle IconBounds
    {
      get
      {
        Form form = Owner as Form;
        if (form == null || !form.ShowIcon || form.Icon == null)
          return Rectangle.Empty;
        Size size = GetIconSize();
        int caption = SystemInformation.CaptionHeight;
        return new Rectangle(4, System.Math.Max(0, (caption - size.Height) / 2), size.Width, size.Height);
      }
    }

    /// <summary>The title's default colours: the active or inactive caption colours.</summary>
    protected AppearanceDefault GetDefaultAppearanceCore(bool active)
    {
      return active ? new AppearanceDefault(SystemColors.ActiveCaptionText, SystemColors.ActiveCaption) : new AppearanceDefault(SystemColors.InactiveCaptionText, SystemColors.InactiveCaption);
    }

    public virtual void DrawIcon(GraphicsCache gc)
    {
      Form form = Owner as Form;
      Rectangle bounds = IconBounds;
      if (form != null && !bounds.IsEmpty)
        gc.Graphics.DrawIcon(form.Icon, bounds);
    }

    /// <summary>Handles a message of the owner's window: true when it is handled here. The system draws the frame, so none is.</summary>
    public virtual bool DoWndProc(ref Message m)
    {
      return false;
    }

    public virtual void Dispose()
    {
      Owner = null;
    }
  }
}
