/*
 * Draws a cell's text in one color: selectionColor when the row is selected and infs.unuN() is
 * true, normalColor otherwise. SoxK and Yoxp both get the text through GetText, so the measured
 * width matches the drawn text.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using System.Windows.Forms;
using Devart.SytaTor.CodeDom;

namespace Ind8{
internal class TextCellPainter: dnsc{
private readonly Color normalColor;
private readonly Color selectionColor;
private readonly Font font;
private readonly ICodeFormatter codeFormatter;
private readonly String completionCasing;
public TextCellPainter(Color normalColor,Color selectionColor,Font font,ICodeFormatter codeFormatter,String completionCasing){
this.normalColor=normalColor;
this.selectionColor=selectionColor;
this.font=font;
this.codeFormatter=codeFormatter;
this.completionCasing=completionCasing;
}

private Size MeasureText(Graphics gr,String text)
{
return PaintUtils.MeasureText(gr,text,font);
}

private String GetText(gnsy args)
{
var item=args.qnsG().Cn3X();
var select=args.unsi();
String text=args.knsA().View.GetValue<String>(item,select);
// Casing is applied only when there is a formatter and a non-empty casing, and it is skipped for
// Enn2 items whose UnnR() is true.
if(codeFormatter!=null&&!string.IsNullOrEmpty(completionCasing))
if(!(item is Enn2)||!((Enn2)item).UnnR())
text=codeFormatter.FormatWord(text,completionCasing);

return text;
}

public override int SoxK(Graphics gr,gnsy args){
String text=GetText(args);
Size ssize=MeasureText(gr,text);

return ssize.Width;
}

public override void Yoxp(CellPaintArgs args){
infs lv=args.knsA();
String text=GetText(args);
Size ssize=MeasureText(args.GetGraphics(),text);
Point pt=Fns4(args.GetBounds(),ssize.Width,ssize.Height);
// Spans the full width of the bounds, from the Y that Fns4 returns down to the bottom, so
// EndEllipsis clips long text at the right edge.
Rectangle rect=Rectangle.FromLTRB(args.GetBounds().Left,pt.Y,args.GetBounds().Right,args.GetBounds().Bottom);
Color clr=(args.IsSelected()&&lv.unuN() ? selectionColor : normalColor);
PaintUtils.DrawString(args.GetGraphics(),text,font,rect,clr,TextFormatFlags.EndEllipsis);
}
}

}
