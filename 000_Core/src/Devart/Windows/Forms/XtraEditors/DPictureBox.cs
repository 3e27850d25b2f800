using System.Windows.Forms;

namespace Devart.Windows.Forms.XtraEditors
{
  /// <summary>
  /// The studio's picture box: shows an image of the studio's image list (an ImageDescriptor) or a plain image.
  /// </summary>
  public class DPictureBox : PictureBox
  {
    private object image;

    public DPictureBox()
    {
      SizeMode = PictureBoxSizeMode.CenterImage;
    }

    /// <summary>The shown image: an ImageDescriptor of the studio's image list, or a System.Drawing.Image.</summary>
    public new object Image
    {
      get { return image; }
      set
      {
        image = value;
        base.Image = value as System.Drawing.Image;
        Invalidate();
      }
    }
  }
}
