using System;
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// One revision of a repository's history with the items it changed.
  /// </summary>
  public interface IRevision
  {
    string RevisionId { get; }

    IList<IRevisionItem> Changeset { get; }

    string Comment { get; }

    DateTime DateTime { get; }

    string UserName { get; }
  }
}
