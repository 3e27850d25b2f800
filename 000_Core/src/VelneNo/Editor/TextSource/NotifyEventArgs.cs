using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>A change of a text source's state as an edit reports it (SyntaxEdit.SourceStateChanged): what changed and the changed range.</summary>
  internal class NotifyEventArgs : EventArgs
  {
    private readonly NotifyState state;
    private readonly int firstChanged;
    private readonly int lastChanged;

    public NotifyEventArgs(NotifyState state, int firstChanged, int lastChanged)
    {
      this.state = state;
      this.firstChanged = firstChanged;
      this.lastChanged = lastChanged;
    }

    public NotifyState State
    {
      get { return state; }
    }

    public int FirstChanged
    {
      get { return firstChanged; }
    }

    public int LastChanged
    {
      get { return lastChanged; }
    }
  }
}
