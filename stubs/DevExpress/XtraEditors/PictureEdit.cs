// Stand-in for the DevExpress.XtraEditors PictureEdit: the editor of a picture (a bar's or a cell's image), drawing its value's image as its settings' SizeMode fits it.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class PictureEdit : BaseEdit
  {
    public new RepositoryItemPictureEdit Properties
    {
      get { return (RepositoryItemPictureEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemPictureEdit();
    }

    protected override void OnEditValueChanged()
    {
      base.OnEditValueChanged();
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Image image = EditValue as Image;
      if (image == null)
        return;
      Rectangle r = ClientRectangle;
      if (Properties.SizeMode == PictureSizeMode.Stretch)
        e.Graphics.DrawImage(image, r);
      else if (Properties.SizeMode == PictureSizeMode.Clip || (image.Width <= r.Width && image.Height <= r.Height))
        e.Graphics.DrawImage(image, r.X + (r.Width - image.Width) / 2, r.Y + (r.Height - image.Height) / 2, image.Width, image.Height);
      else
      {
        float scale = System.Math.Min((float)r.Width / image.Width, (float)r.Height / image.Height);
        int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
        e.Graphics.DrawImage(image, r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
      }
    }
  }
}
