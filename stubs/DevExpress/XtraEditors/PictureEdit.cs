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
        DrawAligned(e.Graphics, image, r, image.Width, image.Height);
      else
      {
        float scale = System.Math.Min((float)r.Width / image.Width, (float)r.Height / image.Height);
        DrawAligned(e.Graphics, image, r, (int)(image.Width * scale), (int)(image.Height * scale));
      }
    }

    /// <summary>Draws the picture at that size where its settings' PictureAlignment places it.</summary>
    private void DrawAligned(Graphics g, Image image, Rectangle r, int w, int h)
    {
      int column = (int)System.Math.Log((int)Properties.PictureAlignment, 2) % 4, row = (int)System.Math.Log((int)Properties.PictureAlignment, 2) / 4;
      g.DrawImage(image, r.X + (r.Width - w) * column / 2, r.Y + (r.Height - h) * row / 2, w, h);
    }
  }
}
