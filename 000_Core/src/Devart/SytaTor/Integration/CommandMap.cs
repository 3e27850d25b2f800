namespace Devart.SytaTor.Integration
{
  /// <summary>
  /// The host commands that an integration module maps to its shell's commands (IntegrationModuleBase.FillCommandMap).
  /// </summary>
  public class CommandMap
  {
  }
}
