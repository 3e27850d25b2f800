namespace Devart.SytaTor
{
  /// <summary>
  /// A parsed source's parser settings: the server it parses for and the script state it starts in.
  /// </summary>
  public interface ISourceParser
  {
    IServerInformation ServerInformation { get; set; }

    ISqlScriptState ScriptState { get; set; }
  }
}
