using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database project: a project of SQL scripts bound to a provider and a connection; its
  /// documents' declarations, the scopes of its scripts, and a reparse of them.
  /// </summary>
  public interface IDbProject : IProject
  {
    /// <summary>The project file's path; set before a new project is first saved.</summary>
    new string ProjectPath { get; set; }

    /// <summary>The connection the project's scripts run against; null when none is set.</summary>
    IDataConnection Connection { get; set; }

    /// <summary>The provider of the project's database.</summary>
    Guid ProviderId { get; }

    /// <summary>The scopes of the project's scripts.</summary>
    IScriptScopeProvider ScopeProvider { get; }

    /// <summary>Called when a document of the project was parsed again.</summary>
    void OnReparsed();

    /// <summary>Stops the parsing of that item of the project (before its document takes the connection).</summary>
    void CancelParse(IProjectItem item);

    /// <summary>Parses the project's file of that moniker again (it was closed with changes not saved).</summary>
    void ReparseFile(string moniker);
  }
}
