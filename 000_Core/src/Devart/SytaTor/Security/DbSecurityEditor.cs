using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// The object editor of the security manager (users, roles and their privileges): scripts are
  /// made with the synchronization options, which a provider's editor tunes (the minimal ones for
  /// the script run on the server).
  /// </summary>
  public class DbSecurityEditor : DbObjectEditor, IDbEditor
  {
    protected string objectCreated;
    protected string objectAltered;

    public DbSecurityEditor(IIocContainer container)
    {
      Container = container;
    }

    protected IIocContainer Container { get; private set; }

    public override string ContextName
    {
      get { return "SecurityManager"; }
    }

    /// <summary>The comparison service of the provider, when it registers one.</summary>
    protected IComparisonService ComparisonService
    {
      get { return Container != null && Container.IsRegistered<IComparisonService>() ? Container.Resolve<IComparisonService>() : null; }
    }

    /// <summary>The security objects' hierarchy that the editor's pages work in.</summary>
    public HierarchyBase Hierarchy { get; set; }

    protected IOptionGroup SynchronizationOptions
    {
      get
      {
        IOptionGroup options = new SimpleOptionGroup();
        TuneSynchronizationOptions(options);
        return options;
      }
    }

    protected IOptionGroup MinimalSynchronizationOptions
    {
      get
      {
        IOptionGroup options = new SimpleOptionGroup();
        TuneMinimalSynchronizationOptions(options);
        return options;
      }
    }

    protected virtual void TuneSynchronizationOptions(IOptionGroup options)
    {
    }

    protected virtual void TuneMinimalSynchronizationOptions(IOptionGroup options)
    {
    }

    protected override IOptionGroup GetScriptOptions(bool toUpdateDatabase)
    {
      return toUpdateDatabase ? MinimalSynchronizationOptions : SynchronizationOptions;
    }

    /// <summary>Updates the controls of a page that is made already; a key the editor has no page for does nothing.</summary>
    public void UpdatePageControls(string pageId)
    {
      SecurityEditorPage page = EditorPages.Contains(pageId) ? EditorPages[pageId].EditorPage as SecurityEditorPage : null;
      if (page != null)
        page.UpdateControls();
    }

    /// <summary>Makes the global privileges page, when not made yet, and selects its tab.</summary>
    public void ShowSystemPrivilegesPage()
    {
      LoadEditorPage("SystemPrivileges");
      for (System.Windows.Forms.Control control = EditorPages["SystemPrivileges"].EditorPage as System.Windows.Forms.Control; control != null; control = control.Parent)
      {
        System.Windows.Forms.TabPage tab = control as System.Windows.Forms.TabPage;
        if (tab != null && tab.Parent is System.Windows.Forms.TabControl)
        {
          ((System.Windows.Forms.TabControl)tab.Parent).SelectedTab = tab;
          break;
        }
      }
    }

    /// <summary>Runs the changes and tells in the status bar that the object was created or altered.</summary>
    public override ApplyChangesResult ApplyChanges()
    {
      bool created = GetDbObject().IsNotCreated;
      ApplyChangesResult result = base.ApplyChanges();
      string message = created ? objectCreated : objectAltered;
      if (!string.IsNullOrEmpty(message) && ServiceManager.StatusBar != null)
        ServiceManager.StatusBar.SetText(message);
      return result;
    }
  }
}
