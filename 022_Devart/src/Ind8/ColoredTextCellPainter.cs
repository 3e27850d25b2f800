/*
 * Draws a cell whose text arrives from the view as an array of colored parts, laid out left to
 * right, each part in its own ForeColor. SoxK joins the parts, formats them and measures the whole
 * string. When the row is selected, infs.unuN() is true and the first constructor supplied a
 * selected color, the joined text is drawn in that single color instead.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using System.Text;
using System.Windows.Forms;
using DevTextBox=Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor;
using Devart.SytaTor.CodeDom;
namespace Ind8{
internal class ColoredTextCellPainter: dnsc{
private readonly Color selectedForeColor;
private readonly Font font;
private readonly Boolean useSelectedForeColor;
private readonly ICodeFormatter codeFormatter;
private readonly String completionCasing;
/// <summary>
/// Chains to the other constructor first, then switches on the single selected color.
/// </summary>
public ColoredTextCellPainter(Color fore,Font font,ICodeFormatter codeFormatter,String completionCasing):this(font,codeFormatter,completionCasing){
selectedForeColor=fore;
useSelectedForeColor=true;
}
public ColoredTextCellPainter(Font font,ICodeFormatter codeFormatter,String completionCasing){
this.font=font;
useSelectedForeColor=false;
this.codeFormatter=codeFormatter;
this.completionCasing=completionCasing;
}

private DevTextBox[] GetTextParts(gnsy args)
{
var item=args.qnsG().Cn3X();
var select=args.unsi();
return args.knsA().View.GetValue<DevTextBox[]>(item,select);
}

private String GetText(gnsy args)
{
var val=new StringBuilder();
var parts=GetTextParts(args);
// Concatenates the parts' Text in order, so an empty array gives an empty string.
for(int i=0;i<parts.Length;i++)
val.Append(parts[i].Text);

return val.ToString();
}

private Size MeasureText(Graphics gr,String text)
{
return PaintUtils.MeasureText(gr,text,font);
}

public override int SoxK(Graphics gr,gnsy args){
String text=GetFormattedText(args);
Size ssize=MeasureText(gr,text);

return ssize.Width;
}
public override void Yoxp(CellPaintArgs args){
infs lv=args.knsA();
String text=GetFormattedText(args);
Size ssize=MeasureText(args.GetGraphics(),text);
Point pt=Fns4(args.GetBounds(),ssize.Width,ssize.Height);
Rectangle rect=Rectangle.FromLTRB(args.GetBounds().Left,pt.Y,args.GetBounds().Right,args.GetBounds().Bottom);

if(args.IsSelected()&&lv.unuN()&&useSelectedForeColor)
PaintUtils.DrawString(args.GetGraphics(),text,font,rect,selectedForeColor,TextFormatFlags.EndEllipsis);
else
foreach(DevTextBox part in GetTextParts(args))
{
// Each part is formatted and measured by itself, not as part of the joined string.
text=FormatText(part.Text);
PaintUtils.DrawString(args.GetGraphics(),text,font,rect,part.ForeColor,TextFormatFlags.EndEllipsis);
int w=MeasureText(args.GetGraphics(),text).Width;
// Moves the rectangle right by the part's width and narrows it by the same amount; for example, a
// rectangle 100 wide becomes X+30 and 70 wide after a 30-wide part, and EndEllipsis clips later
// parts at the right edge.
rect=new Rectangle(rect.X+w,rect.Y,rect.Width-w,rect.Height);
}
}

private String GetFormattedText(gnsy args)
{
String text=GetText(args);
return FormatText(text);
}

private String FormatText(String text)
{
// With no formatter, or with a null or empty casing, the text is returned unchanged.
if(codeFormatter==null||string.IsNullOrEmpty(completionCasing))
return text;

return codeFormatter.FormatWord(text,completionCasing);
}
}

}
