using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A source of scripts (a text, a file, a folder of files) that the script object builder parses: opened and closed, it hands out a parsed source under its start rule, script state and server information, and tells when its scripts changed on disk.
  /// </summary>
  public interface IScriptSourceConnection
  {
    ISqlScriptState ScriptState { get; set; }

    StartParseRule StartRule { get; set; }

    bool IsOutdated { get; }

    IServerInformation ServerInformation { get; set; }

    IDbObjectModel InitialServer { get; set; }

    ILocation Location { get; }

    bool IsOpened { get; }

    Dictionary<DbObjectType, string> DefaultOwners { get; }

    IDbSource GetSource();

    void Open();

    void Close();
  }
}
