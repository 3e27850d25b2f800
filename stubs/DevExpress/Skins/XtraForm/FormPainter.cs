// Stand-in for the DevExpress.Skins.XtraForm FormPainter: the painter of a skinned form's title and border; the system draws the frame here.
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins.XtraForm
{
  public class FormPainter
  {
    public FormPainter(Control owner, ISkinProvider provider)
    {
      Owner = owner;
      Provider = provider;
    }

    public FormPainter(Control owner, UserLookAndFeel lookAndFeel)
    {
      Owner = owner;
      LookAndFeel = lookAndFeel;
    }

    public Control Owner { get; protected set; }

    public ISkinProvider Provider { get; private set; }

    public UserLookAndFeel LookAndFeel { get; private set; }

    public virtual string Caption
    {
      get { return Owner == null ? string.Empty : Owner.Text; }
    }

    public void Invalidate()
    {
      if (Owner != null)
        Owner.Invalidate();
    }
  }
}
