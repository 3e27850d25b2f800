using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A database project: a project of SQL scripts bound to a provider and a connection.</summary>
  public interface IDbProject : IProject
  {
    /// <summary>The project file's path; set before a new project is first saved.</summary>
    new string ProjectPath { get; set; }

    /// <summary>The connection the project's scripts run against; null when none is set.</summary>
    IDataConnection Connection { get; set; }

    /// <summary>The provider of the project's database.</summary>
    Guid ProviderId { get; }
  }
}
