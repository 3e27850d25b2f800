/*
 * Draws the Image the view returns for a cell, at the image's own size, placed by Fns4 within the
 * bounds. A null image gives zero width and draws nothing.
 */
using System.Drawing;
using Devart.SytaTor;

namespace Ind8{
internal class ImageCellPainter: dnsc{

public override int SoxK(Graphics gr,gnsy args){
Image img=GetImage(args.knsA(),args.unsi(),args.qnsG().Cn3X());
if(img==null)
return 0;

return img.Width;
}

public override void Yoxp(CellPaintArgs args){
Image img=GetImage(args.knsA(),args.unsi(),args.qnsG().Cn3X());
if(img==null)
return;
int width=img.Width;
int height=img.Height;
Point pt=Fns4(args.GetBounds(),width,height);
args.GetGraphics().DrawImage(img,pt.X,pt.Y,width,height);
}

private Image GetImage(infs lv,vnE4 item,ICompletionItem select)
{
return lv.View.GetValue<Image>(select,item);
}
}

}
