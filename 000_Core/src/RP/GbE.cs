using Devart.Shell;

namespace RP
{
  /// <summary>
  /// A studio command bar: ICommandBar with its controls added and removed as kbb.
  /// </summary>
  internal interface GbE : ICommandBar
  {
    /// <summary>
    /// Adds a control for the command at the position.
    /// </summary>
    kbb tmx3(ICommand command, CommandBarControlType type, int position);

    /// <summary>
    /// Removes a control of this bar.
    /// </summary>
    void tmx8(kbb control);
  }
}
