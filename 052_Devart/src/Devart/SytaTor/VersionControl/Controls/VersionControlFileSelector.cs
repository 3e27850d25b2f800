/*
 * A combo box that lists the files of a version control repository at a chosen revision, and
 * exposes the repository, file path and revision as bindable properties. Its items come from
 * GetFileNames, which leases a client from the resolved client manager, reads the file names for
 * RevisionId and narrows them by Filter. The popup is cancelled when no repository is set or the
 * repository cannot list files. Setting RepositoryInfo or RevisionId clears the items and value
 * and refreshes the empty-value prompt. Each change raises BindablePropertyChanged with the id of
 * the property that changed, and GetProperty and SetProperty route the three supported ids to
 * these properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.VersionControl.Controls
{
  /// <exclude />
  public class VersionControlFileSelector
    : Devart.Shell.Controls.ComboBoxWithActiveItem
      , IVersionControlFileSelector
      , IBindablePropertyProvider<DestinationProperty>
  {
    public VersionControlFileSelector()
    {
      // With the text editor disabled, a path can only be picked from the list, not typed.
      Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      Properties.ActiveItem = ControlsSR.ComboBoxWithActiveItemRefresh;
      // The getter ignores its argument, so the list is fetched anew through GetFileNames each
      // time.
      Properties.ObjectsGetter = (_) => GetFileNames();
      ClearOnActiveItem = true;

      QueryPopUp += (sender, e) =>
      {
        // The |= keeps a cancel already set by another handler; the popup also stays closed
        // whenever GetFileNames would return no files for lack of support.
        e.Cancel |= RepositoryInfo == null || !VersionControlUtils.IsGetFilesSupported(RepositoryInfo);
      };

      // Sets the initial prompt; with no repository yet, it asks the user to specify one.
      UpdateNullValuePromptByRepositoryInfo();
    }

    IRepositoryInfo repositoryInfo;
    public IRepositoryInfo RepositoryInfo
    {
      get { return repositoryInfo; }
      set
      {
        // This is a reference comparison, so assigning the same object again raises no event.
        if (repositoryInfo == value)
          return;
        repositoryInfo = value;
        // The items and the selected value belong to the previous repository, so both are dropped
        // before the prompt is updated.
        Clear();
        SetValue(null);
        UpdateNullValuePromptByRepositoryInfo();
        OnBindablePropertyChanged(DestinationProperty.RepositoryInfo);
      }
    }

    public string FileInVersionControlPath
    {
      get { return Text; }
      set
      {
        // With string.Equals, two nulls count as equal, but null and an empty string do not.
        if (string.Equals(Text, value))
          return;
        Text = value;
        OnBindablePropertyChanged(DestinationProperty.FileInVersionControlPath);
      }
    }

    string revisionId;
    public string RevisionId
    {
      get { return revisionId; }
      set
      {
        if (revisionId == value)
          return;
        revisionId = value;
        Clear();
        // Reloads the items for the new revision. The path is kept only if that revision still
        // lists it: with "a.sql" present it stays, and without it the value becomes null.
        Properties.InitializeObjects();
        SetValue(Properties.Items.Contains(FileInVersionControlPath) ? FileInVersionControlPath : null);
        UpdateNullValuePromptByRepositoryInfo();
        OnBindablePropertyChanged(DestinationProperty.RevisionId);
      }
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      // Raises the notification also for text changes that do not pass through the
      // FileInVersionControlPath setter, such as picking an item.
      OnBindablePropertyChanged(DestinationProperty.FileInVersionControlPath);
    }

    private string[] GetFileNames()
    {
      // Returns an empty array, not null, so the list simply has no items.
      if (RepositoryInfo == null || !VersionControlUtils.IsGetFilesSupported(RepositoryInfo))
        return new string[0];

      var manager = ServiceManager.Container.Resolve<IVersionControlClientManager>();

      Func<Task<string[]>> getFileNamesAsync = async () =>
      {
        using (var lease = await manager.LeaseClientAsync(RepositoryInfo).ConfigureAwait(false))
        {
          // RevisionId picks the revision whose file names are listed.
          var retval = await lease.Value.GetFileNamesAsync(revision: RevisionId).ConfigureAwait(false);
          return VersionControlUtils.ApplyFilter(retval, Filter);
        }
      };
      // .Result blocks until the async fetch ends, so the getter can return a plain array. Any
      // failure surfaces as an AggregateException. ConfigureAwait(false) above keeps the
      // continuations off the caller's context.
      return getFileNamesAsync().Result;
    }

    private string[] filter;
    /// <summary>
    /// The setter does not reload the items; a new filter applies the next time the names are
    /// fetched.
    /// </summary>
    public string[] Filter
    {
      get { return filter; }
      set { filter = value; }
    }

    /// <summary>
    /// Picks the prompt shown while no value is set: one for a missing repository, one for a
    /// repository that can list files, one for a repository that cannot.
    /// </summary>
    private void UpdateNullValuePromptByRepositoryInfo()
    {
      if (RepositoryInfo == null)
      {
        Properties.NullValuePrompt = VersionControlSR.SpecifyRepositoryToSelectFile;
        return;
      }
      if (VersionControlUtils.IsGetFilesSupported(RepositoryInfo))
        Properties.NullValuePrompt = VersionControlSR.SelectFile;
      else
        Properties.NullValuePrompt = VersionControlSR.SpecifiedVersionControlSystemIsNotSupported;
    }

    public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> BindablePropertyChanged;

    private void OnBindablePropertyChanged(DestinationProperty bindablePropertyName)
    {
      // The handler is copied locally so that an unsubscribe between the check and the call cannot
      // leave a null delegate.
      var handler = BindablePropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs<DestinationProperty>(bindablePropertyName));
    }

    public object GetProperty(DestinationProperty propertyId)
    {
      switch (propertyId)
      {
        case DestinationProperty.RepositoryInfo: return RepositoryInfo;
        case DestinationProperty.FileInVersionControlPath: return FileInVersionControlPath;
        case DestinationProperty.RevisionId: return RevisionId;
        // Ids outside the three supported ones throw; IsPropertySupported lets callers check
        // first.
        default: throw new NotImplementedException(Convert.ToString(propertyId));
      }
    }

    public bool IsPropertySupported(DestinationProperty propertyId)
    {
      switch (propertyId)
      {
        case DestinationProperty.RepositoryInfo:
        case DestinationProperty.FileInVersionControlPath:
        case DestinationProperty.RevisionId:
          return true;
        default:
          return false;
      }
    }

    public void SetProperty(DestinationProperty propertyId, object value)
    {
      switch (propertyId)
      {
        case DestinationProperty.RepositoryInfo: RepositoryInfo = (IRepositoryInfo)value; break;
        // Convert.ToString turns null into an empty string, so SetProperty never stores null here.
        case DestinationProperty.FileInVersionControlPath: FileInVersionControlPath = Convert.ToString(value); break;
        case DestinationProperty.RevisionId: RevisionId = Convert.ToString(value); break;
        default: throw new NotImplementedException(Convert.ToString(propertyId));
      }
    }
  }
}
