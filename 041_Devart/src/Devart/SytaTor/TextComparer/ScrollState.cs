/*
 * Snapshot of an editor's scroll range, page size, scroll position and caret coordinate along one
 * axis. Snapshots are compared field by field.
 */
using Devart.Shell;
using System;

namespace Devart.SytaTor.TextComparer
{
  internal struct ScrollState : IEquatable<ScrollState>
  {
    /// <summary>
    /// All-zero state. IsEmpty is therefore also true for a real editor snapshot whose fields all
    /// happen to be zero.
    /// </summary>
    public static ScrollState Empty = new ScrollState(false);

    public readonly int Minimum;
    public readonly int Maximum;
    public readonly int PageSize;
    public readonly int Position;
    public readonly int CaretPosition;

    public ScrollState(ITextEditor editor, bool vertical)
    {
      editor.GetScrollInfo(vertical, out this.Minimum, out this.Maximum, out this.PageSize, out this.Position);
      // Uses the caret's Y for vertical snapshots and its X for horizontal ones.
      this.CaretPosition = vertical ? editor.CaretPosition.Y : editor.CaretPosition.X;
    }

    private ScrollState(bool empty)
    {
      this.Minimum = this.Maximum = this.PageSize = this.Position = this.CaretPosition = 0;
    }

    public bool IsEmpty => this.Equals(ScrollState.Empty);

    public bool Equals(ScrollState other)
    {
      return this.PageSize == other.PageSize && this.CaretPosition == other.CaretPosition && this.Minimum == other.Minimum && this.Maximum == other.Maximum && this.Position == other.Position;
    }
  }
}
