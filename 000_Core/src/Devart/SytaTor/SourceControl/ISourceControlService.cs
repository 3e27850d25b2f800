using System.Collections.Generic;

namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// The source control service (020 SourceControlService), resolved from the container once the connection list is
  /// created so that it follows the connections' renames and removals.
  /// </summary>
  public interface ISourceControlService
  {
    IEnumerable<IDatabaseToVersionControlLink> Links { get; }

    void AddLink(IDatabaseToVersionControlLink link);

    void RemoveLink(IDatabaseToVersionControlLink link);

    IDatabaseToVersionControlLink FindLinkForDbObject(IDbObject dbObject);
  }
}
