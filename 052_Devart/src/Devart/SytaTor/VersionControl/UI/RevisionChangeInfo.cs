/*
 * Holds one change between two revisions as settable old and new revision, path and name, plus a
 * change type and a revision sequence, with no checks or logic linking them.
 */
#nullable disable
using System.Collections.Generic;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl.UI
{
  internal class RevisionChangeInfo
  {
    /// <summary>
    /// The setter keeps the reference it is given, so a lazy sequence runs again on each
    /// enumeration and later edits to a list passed in show through here.
    /// </summary>
    private IEnumerable<IRevision> revisions;
    /// <summary>
    /// Holds the enum's zero value until assigned.
    /// </summary>
    private ChangeType changeType;
    /// <summary>
    /// Nothing ties a path or name to its revision or requires either side to be set, so any of
    /// these may be null.
    /// </summary>
    private IRevision oldRevision;
    private string oldPath;
    private string oldName;
    private IRevision newRevision;
    private string newPath;
    private string newName;

    public IEnumerable<IRevision> Revisions
    {
      get
      {
        return this.revisions;
      }
      set
      {
        this.revisions = value;
      }
    }

    public ChangeType ChangeType
    {
      get
      {
        return this.changeType;
      }
      set
      {
        this.changeType = value;
      }
    }

    public IRevision OldRevision
    {
      get
      {
        return this.oldRevision;
      }
      set
      {
        this.oldRevision = value;
      }
    }

    public string OldPath
    {
      get
      {
        return this.oldPath;
      }
      set
      {
        this.oldPath = value;
      }
    }

    public string OldName
    {
      get
      {
        return this.oldName;
      }
      set
      {
        this.oldName = value;
      }
    }

    public IRevision NewRevision
    {
      get
      {
        return this.newRevision;
      }
      set
      {
        this.newRevision = value;
      }
    }

    public string NewPath
    {
      get
      {
        return this.newPath;
      }
      set
      {
        this.newPath = value;
      }
    }

    public string NewName
    {
      get
      {
        return this.newName;
      }
      set
      {
        this.newName = value;
      }
    }
  }
}
