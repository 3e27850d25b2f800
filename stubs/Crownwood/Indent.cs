// Stand-in for Crownwood.DotNetMagic.Controls.Indent (Crownwood DotNetMagic): the left, top, right and bottom
// space of a control's border, each reset to its default (0).
namespace Crownwood.DotNetMagic.Controls
{
  public class Indent
  {
    public int Left { get; set; }

    public int Top { get; set; }

    public void ResetLeft()
    {
      Left = 0;
    }

    public void ResetTop()
    {
      Top = 0;
    }
  }
}
