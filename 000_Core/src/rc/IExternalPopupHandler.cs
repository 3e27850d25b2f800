using Devart.Shell;

namespace rc
{
  /// <summary>
  /// Fills an external popup bar on its first opening and runs and updates its controls'
  /// commands in place of the bar.
  /// </summary>
  internal interface IExternalPopupHandler
  {
    void wgt(nH bar, ICommand command);

    CommandStatus InvokeCommand(a8 control, object argument);

    CommandStatus UpdateCommand(a8 control);
  }
}
