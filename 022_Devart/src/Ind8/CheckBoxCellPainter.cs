/*
 * Draws a check box cell using the DevExpress editor skin's check box element, and maps keys and
 * left clicks to Qnsv actions. SoxK and Yoxp both measure the element's minimum size, so the
 * reported width matches the painted width. Keys and clicks act only when qnsG().hn3U() is true;
 * otherwise the dnsc base decides.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using Keys=System.Windows.Forms.Keys;
namespace Ind8{
internal class CheckBoxCellPainter: dnsc{
public CheckBoxCellPainter(){
}
public override int SoxK(Graphics gr,gnsy args){
SkinElement element=EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox];
SkinElementInfo elementInfo=new SkinElementInfo(element);
Size size=ObjectPainter.CalcObjectMinBounds(gr,SkinElementPainter.Default,elementInfo).Size;
return size.Width;
}

public override void Yoxp(CellPaintArgs args){
SkinElement element=EditorsSkins.GetSkin(UserLookAndFeel.Default)[EditorsSkins.SkinCheckBox];
SkinElementInfo elementInfo=new SkinElementInfo(element);
Size size=ObjectPainter.CalcObjectMinBounds(args.GetGraphics(),SkinElementPainter.Default,elementInfo).Size;
Point pos=Fns4(args.GetBounds(),size.Width,size.Height);
elementInfo.BackAppearance=AppearanceObject.ControlAppearance;
elementInfo.Bounds=new Rectangle(pos,size);
elementInfo.Cache=new GraphicsCache(args.GetGraphics());

// The first matching branch wins, so disabled beats hover, and hover shows Pressed only while the
// left button is held; if no branch matches, State keeps its default.
if(!args.IsEnabled())
elementInfo.State=ObjectState.Disabled;
else if(args.IsMouseOver())
elementInfo.State=(Control.MouseButtons==MouseButtons.Left ? ObjectState.Pressed : ObjectState.Hot);
else if(args.IsSelected()&&args.knsA().unuN())
elementInfo.State=ObjectState.Hot;

// The state gives the base image index; checked adds 4 and indeterminate adds 8, so a state index
// of 1 becomes 5 when checked.
elementInfo.ImageIndex=SkinElementPainter.Default.CalcDefaultImageIndex(elementInfo.Element.Image,elementInfo.State);

if(args.GetCheckState()==CheckState.Checked)
elementInfo.ImageIndex+=4;
else if(args.GetCheckState()==CheckState.Indeterminate)
elementInfo.ImageIndex+=8;

ObjectPainter.DrawObject(elementInfo.Cache,SkinElementPainter.Default,elementInfo);
// The cache is created for this one draw, so it is disposed right after it.
elementInfo.Cache.Dispose();
}

public override Qnsv SoxA(Keys key,gnsy args){
if(!args.qnsG().hn3U()) return (base.SoxA(key,args));
// Insert maps to SearchNext and Space maps to Commit; any other key falls through to the base.
if(key==Keys.Insert) return (Qnsv.SearchNext);
if(key==Keys.Space) return (Qnsv.Commit);
return (base.SoxA(key,args));
}

public override Qnsv eoxb(CellMouseArgs args){
if(args.GetButton()!=MouseButtons.Left) return (base.eoxb(args));
if(!args.qnsG().hn3U()) return (base.eoxb(args));
return (Qnsv.Commit);
}

public override Boolean ToxT(CellMouseArgs args){
return (true);
}
}

}
