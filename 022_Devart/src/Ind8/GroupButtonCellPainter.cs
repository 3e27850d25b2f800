/*
 * Base for painters of a group toggle button. Right asks for ExpandGroup when qnsG().Jn3e() is
 * false, and Left asks for CollapseGroup when it is true. A left click toggles using the same
 * test.
 */
using System;
using System.Windows.Forms;
using Keys=System.Windows.Forms.Keys;
namespace Ind8{
internal abstract class GroupButtonCellPainter: dnsc{

public override Qnsv SoxA(Keys key,gnsy args){
if(key==Keys.Right && !args.qnsG().Jn3e()) return (Qnsv.ExpandGroup);
if(key==Keys.Left && args.qnsG().Jn3e()) return (Qnsv.CollapseGroup);
return (Qnsv.None);
}

public override Qnsv eoxb(CellMouseArgs args){
if(args.GetButton()==MouseButtons.Left)
{
if(args.qnsG().Jn3e()) return (Qnsv.CollapseGroup);
else return (Qnsv.ExpandGroup);
}
return (base.eoxb(args));
}

public override Boolean ToxT(CellMouseArgs args){
return (true);
}
}

}
