using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// Context for one cell operation; the kind starts as the same edit action the grids use.
  /// </summary>
  internal class CellContext
  {
    public b6 Host;
    public VelneNo.Syntax.EditAction Kind;
    public int Index;
    public b5 Layout;
    public object Data;
    public Point Location;

    public CellContext(b6 host, object data)
    {
      this.Host = host;
      this.Data = data;
      this.Kind = VelneNo.Syntax.EditAction.h;
    }
  }
}
