using System;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// Arguments of a connection editor's change notice (ComponentEventHandler): whether the edited
  /// connection is now usable (a), which the advanced connection dialog turns into its OK button's
  /// state.
  /// </summary>
  internal class ConnectionChangedArgs : EventArgs
  {
    private readonly bool state;

    public ConnectionChangedArgs(bool state)
    {
      this.state = state;
    }

    public bool a
    {
      get { return state; }
    }
  }
}
