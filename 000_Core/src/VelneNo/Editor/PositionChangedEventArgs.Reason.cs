using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// What the code editor (077) reads from a text change: why the source changed and by how far
  /// the caret moved with it (columns, lines). The source fills them when it raises the change;
  /// the editor may downgrade the reason of a gathered change.
  /// </summary>
  internal partial class PositionChangedEventArgs
  {
    private UpdateReason reason;
    private int deltaX;
    private int deltaY;

    public PositionChangedEventArgs(UpdateReason reason, int deltaX, int deltaY)
    {
      this.reason = reason;
      this.deltaX = deltaX;
      this.deltaY = deltaY;
    }

    public UpdateReason Reason
    {
      get { return reason; }
      set { reason = value; }
    }

    public int DeltaX
    {
      get { return deltaX; }
      set { deltaX = value; }
    }

    public int DeltaY
    {
      get { return deltaY; }
      set { deltaY = value; }
    }
  }
}
