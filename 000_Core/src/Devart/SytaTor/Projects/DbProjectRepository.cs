using System;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The declaration repository of a DbProject: its connection and current database, and the update event that the
  /// project raises when one of its scripts was parsed again (DbProject.OnReparsed).
  /// </summary>
  public class DbProjectRepository : IDbDeclarationRepository
  {
    public IDataConnectionSupport ConnectionSupport { get; set; }

    public string CurrentDatabase { get; set; }

    public event EventHandler RepositoryUpdated;

    public void OnUpdated()
    {
      EventHandler handler = RepositoryUpdated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
