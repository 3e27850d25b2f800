/*
 * Holds an undo operation, an arbitrary data object and related fields; the constructor presets
 * Kind to EditAction.h and leaves the rest at defaults.
 */
using System.Drawing;

namespace VelneNo.Editor
{
  internal partial class CellContext
  {
    public TextSource.UndoOperation Host;
    public VelneNo.Syntax.EditAction Kind;
    public int Index;
    public UndoItemFlags Layout;
    public object Data;
    public Point Location;

    public CellContext(TextSource.UndoOperation host, object data)
    {
      this.Host = host;
      this.Data = data;
      this.Kind = VelneNo.Syntax.EditAction.h;
    }
  }
}
