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
  public class DbSecurityEditor : DbObjectEditor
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
