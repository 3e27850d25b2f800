using System;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The progress of a running wizard: the main position in percent with its message, and for
  /// two-level progress the position and message of the current sub-task.
  /// </summary>
  public class WizardProgressEventArgs : EventArgs
  {
    private readonly int mainPosition;
    private readonly string mainMessage;
    private readonly int subPosition;
    private readonly string subMessage;

    public WizardProgressEventArgs(int mainPosition, string mainMessage)
      : this(mainPosition, mainMessage, 0, string.Empty)
    {
    }

    public WizardProgressEventArgs(int mainPosition, string mainMessage, int subPosition, string subMessage)
    {
      this.mainPosition = mainPosition;
      this.mainMessage = mainMessage;
      this.subPosition = subPosition;
      this.subMessage = subMessage;
    }

    public int MainPosition
    {
      get { return mainPosition; }
    }

    public string MainMessage
    {
      get { return mainMessage; }
    }

    public int SubPosition
    {
      get { return subPosition; }
    }

    public string SubMessage
    {
      get { return subMessage; }
    }
  }
}
