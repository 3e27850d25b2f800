/*
 * Carries one cell mouse event: the infs passed to the gnsy base, plus the point and button fixed
 * at construction.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ind8{
internal class CellMouseArgs: gnsy{
public CellMouseArgs(infs lv,Point pt,MouseButtons mb):base(lv){
location=pt;
button=mb;
}
private Point location;
private readonly MouseButtons button;
public Point GetLocation(){
return (location);
}
public MouseButtons GetButton(){
return (button);
}
}
}
