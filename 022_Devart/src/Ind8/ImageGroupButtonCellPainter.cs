/*
 * Paints the group button from a bitmap strip embedded in the assembly. The strip is cut into
 * square images of WinUtils.Scale(11) pixels, with magenta as the transparent color.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WinUtils=Devart.Shell.Common.Utils.WinUtils;
namespace Ind8{
internal class ImageGroupButtonCellPainter: GroupButtonCellPainter{
private static readonly int buttonSize;
private static readonly ImageList buttonImages;
/// <summary>
/// Runs once for all instances; Yoxp draws image 0 when qnsG().Jn3e() is true and image 1
/// otherwise.
/// </summary>
static ImageGroupButtonCellPainter(){
Image img=Image.FromStream(Assembly.GetAssembly(typeof(ImageGroupButtonCellPainter)).GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp"));
buttonSize=WinUtils.Scale(11);
buttonImages=new ImageList();
buttonImages.ImageSize=new Size(buttonSize,buttonSize);
buttonImages.TransparentColor=Color.Magenta;
buttonImages.Images.AddStrip(img);
}

public override int SoxK(Graphics gr,gnsy args){
return (buttonSize);
}

public override void Yoxp(CellPaintArgs args){
Point pos=Fns4(args.GetBounds(),buttonSize,buttonSize);
Image img=buttonImages.Images[(args.qnsG().Jn3e() ? 0 : 1)];
args.GetGraphics().DrawImage(img,pos);
}
}

}
