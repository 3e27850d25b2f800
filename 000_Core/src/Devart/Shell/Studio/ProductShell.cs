namespace Devart.Shell.Studio
{
  /// <summary>
  /// The studio product's shell (Program starts it): the shell's own features, then the product's,
  /// as a product's shell adds them in InitializeFeatures. Of those, the built parts ask for
  /// "VersionControl": 052's registration of the version control dialogs, which 051's module
  /// (registered by the installer) opens; "QueryProfilerModule": 006's registration of the MySQL query profiler, its control
  /// and history, and 037's execution plan command and plan files. It registers the document outline tool window
  /// and places its command in the View menu.
  /// "QueryBuilder": the SQL document's Design view and Insert Query commands (002, 003, 048).
  /// "SecurityManager": 019's registration of the security manager (ISecurityManager), which its editors are made with.
  /// "CodeSnippets", "GoToDefinition", "RefactorRename" (047's AppFeatures): 022's ZalbeLiaModule gives the snippet
  /// service, View > Code Snippets and Tools > Snippet Manager, and the Go To Definition/Declaration and Rename handlers.
  /// "Search": 034's registration of the SQL Server object search provider, which Find Object asks the provider for.
  /// </summary>
  internal sealed class ProductShell : StudioShell
  {
    public ProductShell(StudioInitParameters parameters) : base(parameters)
    {
    }

    protected override void InitializeFeatures(IFeaturesContainer features)
    {
      base.InitializeFeatures(features);
      features.AddFeature("VersionControl");
      features.AddFeature("QueryProfilerModule");
      features.AddFeature("QueryBuilder");
      features.AddFeature("SecurityManager");
      features.AddFeature("CodeSnippets");
      features.AddFeature("GoToDefinition");
      features.AddFeature("RefactorRename");
      features.AddFeature("Search");
    }

    /// <summary>The document outline tool window (044's), as a product's shell registers it.</summary>
    protected override void RegisterObjectsWithGuid()
    {
      base.RegisterObjectsWithGuid();
      if (((StudioInitParameters)InitParameters).Features.DocumentOutline)
        RegisterObjectWithGuid(ShellToolWindows.Outline, new ObjectCreator(CreateOutlineWindowControl));
    }

    /// <summary>The shell's Document Outline command (category View) in the View menu, after the tool windows there.</summary>
    public override void SetupUI()
    {
      base.SetupUI();
      StudioInitParameters parameters = (StudioInitParameters)InitParameters;
      if (parameters.Features.DocumentOutline && parameters.UI.MenuView)
        ServiceManager.CommandBars.AddBarControl(CommandBarControlType.Item, UICommands.ShowDocOutline, UICommandGroups.Standard, "CRViewMenu", 2050, null);
    }

    private object CreateOutlineWindowControl()
    {
      return new Devart.SytaTor.DocumentOutline.OutlineWindowControl();
    }
  }
}
