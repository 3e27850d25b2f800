using System;

namespace Devart.SytaTor
{
  /// <summary>The declarations (objects of a database) that a language source resolves names against.</summary>
  public interface IDbDeclarationRepository
  {
    /// <summary>The connection whose objects the repository reads; null when it reads none.</summary>
    IDataConnectionSupport ConnectionSupport { get; set; }

    /// <summary>The database that unqualified names are resolved in.</summary>
    string CurrentDatabase { get; set; }

    /// <summary>Raised when the declarations were read again (a script of the project was parsed).</summary>
    event EventHandler RepositoryUpdated;
  }
}
