/*
 * Paints the group button with the DevExpress grid skin's plus-minus element. SoxK and Yoxp both
 * use the element's minimum size. Yoxp places the element with Fns4 inside the cell bounds and
 * passes qnsG().Jn3e() to DrawButton, which uses image index 1 when it is true and 0 otherwise.
 */
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
namespace Ind8{
internal class SkinGroupButtonCellPainter: GroupButtonCellPainter{
public override int SoxK(Graphics gr,gnsy args){
SkinElement element=GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus];
SkinElementInfo elementInfo=new SkinElementInfo(element);
Size size=ObjectPainter.CalcObjectMinBounds(gr,SkinElementPainter.Default,elementInfo).Size;
return size.Width;
}
private void DrawButton(Graphics gr,Rectangle rect,bool expanded){
SkinElement element=GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus];
SkinElementInfo elementInfo=new SkinElementInfo(element);
// Copies rect field by field, so r ends up equal to rect.
Rectangle r=new Rectangle();
r.X=rect.X;
r.Y=rect.Y;
r.Width=rect.Width;
r.Height=rect.Height;
elementInfo.BackAppearance=AppearanceObject.ControlAppearance;
elementInfo.Bounds=r;
elementInfo.Cache=new GraphicsCache(gr);
elementInfo.ImageIndex=(expanded ? 1 : 0);
ObjectPainter.DrawObject(elementInfo.Cache,SkinElementPainter.Default,elementInfo);
// The cache exists only for this draw and is disposed straight after it.
elementInfo.Cache.Dispose();
}

public override void Yoxp(CellPaintArgs args){
SkinElement element=GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus];
SkinElementInfo elementInfo=new SkinElementInfo(element);
Size size=ObjectPainter.CalcObjectMinBounds(args.GetGraphics(),SkinElementPainter.Default,elementInfo).Size;
Point pos=Fns4(args.GetBounds(),size.Width,size.Height);
DrawButton(args.GetGraphics(),new Rectangle(pos.X,pos.Y,size.Width,size.Height),args.qnsG().Jn3e());
}
}

}
