using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins.XtraForm;
using DevExpress.XtraEditors;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Gives a skinned form the shell's frame: the border painter that draws its title (with an
  /// icon of IconSize) and a glowing shadow in the system's border colours, through which
  /// the form can be resized.
  /// </summary>
  public class XtraFormDecorator
  {
    private readonly XtraForm form;

    public XtraFormDecorator(XtraForm form)
    {
      if (form == null)
        throw new ArgumentNullException("form");
      this.form = form;
      IconSize = SystemInformation.SmallIconSize;
    }

    /// <summary>The size of the icon in the form's title.</summary>
    public Size IconSize { get; set; }

    public FormPainter CreateFormBorderPainter()
    {
      return new DecoratedFormPainter(this);
    }

    public void InitFormShadow(FormShadow shadow)
    {
      if (shadow == null)
        return;
      shadow.Form = form;
      shadow.AllowResizeViaShadows = true;
      shadow.IsGlow = true;
      shadow.ActiveGlowColor = SystemColors.ActiveBorder;
      shadow.InactiveGlowColor = SystemColors.InactiveBorder;
    }

    private sealed class DecoratedFormPainter : FormPainter
    {
      private readonly XtraFormDecorator decorator;

      public DecoratedFormPainter(XtraFormDecorator decorator)
        : base(decorator.form, decorator.form.LookAndFeel)
      {
        this.decorator = decorator;
      }

      public Size IconSize
      {
        get { return decorator.IconSize; }
      }
    }
  }
}
