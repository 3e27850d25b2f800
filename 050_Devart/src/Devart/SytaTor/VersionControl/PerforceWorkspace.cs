using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Represents a user's client workspace.
  /// </summary>
  public class PerforceWorkspace
  {
    /// <summary>
    /// Name, depot and folders are plain settable fields with no checks, so any of them may be null
    /// or empty.
    /// </summary>
    private string name;
    private string depot;
    private string remoteFolder;
    private string localFolder;
    private List<PerforceViewMapping> mappings;

    /// <summary>
    /// Initializes a new instance with an empty list of mappings.
    /// </summary>
    public PerforceWorkspace()
    {
      // The list is created here and the setter is private, so Mappings is never null and callers
      // add or remove mappings on this same list.
      this.Mappings = new List<PerforceViewMapping>();
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
      get { return this.name; }
      set { this.name = value; }
    }

    /// <summary>
    /// Gets or sets the depot.
    /// </summary>
    /// <value>The depot.</value>
    public string Depot
    {
      get { return this.depot; }
      set { this.depot = value; }
    }

    /// <summary>
    /// Gets or sets the remote folder.
    /// </summary>
    /// <value>The remote folder.</value>
    public string RemoteFolder
    {
      get { return this.remoteFolder; }
      set { this.remoteFolder = value; }
    }

    /// <summary>
    /// Gets or sets the local folder.
    /// </summary>
    /// <value>The local folder.</value>
    public string LocalFolder
    {
      get { return this.localFolder; }
      set { this.localFolder = value; }
    }

    /// <summary>
    /// Gets or sets the mappings.
    /// </summary>
    /// <value>The mappings.</value>
    public List<PerforceViewMapping> Mappings
    {
      get { return this.mappings; }
      private set { this.mappings = value; }
    }
    /// <summary>
    /// Returns the workspace name.
    /// </summary>
    /// <returns>The workspace name.</returns>
    public override string ToString()
    {
      // This is null until Name is assigned, because nothing else sets it.
      return this.Name;
    }
  }
}
