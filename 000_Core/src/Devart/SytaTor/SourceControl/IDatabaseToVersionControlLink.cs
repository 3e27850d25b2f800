using System;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// The link of a database to a repository (020's DatabaseToVersionControlLink): the connection it is
  /// read through, the repository and its scripts folder, and the way the team works on it.
  /// </summary>
  public interface IDatabaseToVersionControlLink
  {
    Guid Id { get; set; }

    string ConnectionString { get; }

    string ConnectionName { get; }

    Guid Provider { get; }

    string Database { get; set; }

    IRepositoryInfo RepositoryInfo { get; set; }

    DatabaseDevelopmentModelType WorkflowType { get; set; }

    /// <summary>The linked repository's local folder.</summary>
    string SourceFolderPath { get; }

    /// <summary>Points the link at another connection; the next GetConnection opens it.</summary>
    void UpdateConnection(string newConnectionString, string newConnectionName, Guid provider);

    IDataConnectionSupport GetConnection();
  }
}
