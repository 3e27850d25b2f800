namespace Devart.SytaTor
{
  /// <summary>
  /// Writes the script of one database action (attach, detach, backup, restore, encryption...) for the server
  /// it will run on; the action executors run what it answers as one script.
  /// </summary>
  public interface IScriptGenerator
  {
    string Generate(IServerInformation serverInformation);
  }
}
