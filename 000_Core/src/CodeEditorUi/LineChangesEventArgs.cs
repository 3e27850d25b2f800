using System;

namespace CodeEditorUi
{
  /// <summary>
  /// A line whose change state was inserted, updated or removed, with the line's change data.
  /// </summary>
  internal class LineChangesEventArgs<T> : EventArgs
  {
    public LineChangesEventArgs(int lineNumber, T lineChange)
    {
      this.LineNumber = lineNumber;
      this.LineChange = lineChange;
    }

    public int LineNumber { get; private set; }

    public T LineChange { get; private set; }
  }
}
