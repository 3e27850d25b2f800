/*
 * When attached, adds a Data Compare entry to the database explorer's context menu. Its Set as
 * Source and Set as Target items open a single compare tool window and hand it the selected
 * explorer node. One view model created in Attach is shared by every window activation and is
 * bound to the view only the first time, so Attach must run before either menu handler. Dispose
 * releases that view model before the base shell.
 */
using System;
using System.Drawing;

using EnvDTE;
using EnvDTE80;

using Devart.SytaTor.Integration;
using Devart.SytaTor.Integration.Interfaces;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.Controllers.Crud;
using Devart.SytaTor.Integration.UI;
using Devart.SytaTor.ZalbeLia.Integration;
using Devart.Shell.Studio;
using Devart.Shell.Common;
using Devart.SytaTor.SqlServer.Addin.Shell;

namespace Devart.SytaTor.SqlDataCompare.Integration
{
  [ModuleAttribute("011FC400-086D-48E2-A9C1-C015EA7FD660", true)]
  [System.Runtime.InteropServices.Guid("011FC400-086D-48E2-A9C1-C015EA7FD660")]
  internal class SqlDataCompareShell : AddInShell
  {
    public SqlDataCompareShell(AddInInitParameters initParams) : base(initParams)
    {
    }

    protected string ProductAssemblyName
    {
      get { return "datacompare.exe"; }
    }

    public override void Attach()
    {
      base.Attach();
      
      Image dataCompareImage = ServiceManager.Images.GetImage(10600);

      addinControlViewModel = new AddInCompareControlViewModel(base.ProductInfo);
      addinControlViewModel.Edition = string.Empty;
      addinControlViewModel.ProductNameLine1 = DataCompareWindow;
      addinControlViewModel.ProductNameLine2 = "for SQL Server";

      // The menu handler is kept in a field; the menu is added on database nodes only, and Start
      // is called after both sub-items are added.
      explorerMenuProvider = ServiceManager.GetService<IObjectExplorerMenuHandler>();
      IDbExplorerMenuItem dataCompareCommand = explorerMenuProvider.AddMenuItem(DataCompareCommand, dataCompareImage, NodeType.Database, null);
      explorerMenuProvider.AddSubMenuItem(dataCompareCommand, "Set as Source", null, SetSource);
      explorerMenuProvider.AddSubMenuItem(dataCompareCommand, "Set as Target", null, SetTarget);

      explorerMenuProvider.Start();
    }

    public override void Dispose()
    {
      // The null check and reset make a second Dispose call skip the view model.
      if (addinControlViewModel != null)
      {
        addinControlViewModel.Dispose();
        addinControlViewModel = null;
      }
      base.Dispose();
    }

    public override void RegisterShortcuts(IShortcutRegistrator registrator)
    {
    }

    protected internal override bool IsRegisteredProduct(IProductInfo productInfo)
    {
      return false;
    }

    /// <summary>
    /// Resets the view model with false, shows the window, then assigns the selected node as the
    /// source unless the source side reports it is busy, in which case the selection is ignored.
    /// </summary>
    void SetSource(object sender, EventArgs e)
    {
      InitializeDropHandler();

      addinControlViewModel.Reset(false);
      this.ActivateNewWindow();

      IDbExplorerNode activeNode = ((IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>()).GetSelectedNode();
      if (!addinControlViewModel.IsSourceBusy)
        addinControlViewModel.SourceNode = activeNode;
    }

    /// <summary>
    /// Mirrors SetSource for the target side.
    /// </summary>
    void SetTarget(object sender, EventArgs e)
    {
      InitializeDropHandler();

      addinControlViewModel.Reset(true);
      this.ActivateNewWindow();

      IDbExplorerNode activeNode = ((IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>()).GetSelectedNode();
      if (!addinControlViewModel.IsTargetBusy)
        addinControlViewModel.TargetNode = activeNode;
    }

    void InitializeDropHandler()
    {
      // The service is resolved only once per shell, and the returned object is not kept.
      if (!dropHandlerInitialized)
      {
        ServiceManager.GetService<IObjectExplorerDragDropHandler>();
        this.dropHandlerInitialized = true;
      }
    }

    private void ActivateNewWindow()
    {
      IntegratedServiceProvider serviceProvider = (IntegratedServiceProvider)ServiceManager.GetService<IIntegratedServiceProvider>();
      var windowManager = ServiceManager.GetService<IToolWindowManager>();
      
      windowManager.Initialize(serviceProvider.GetService<AddIn>(), serviceProvider.GetService<DTE2>());
      // The window is identified by the control's COM GUID string.
      var window = windowManager.Create(typeof(AddInCompareControl), typeof(AddInCompareControl).GUID.ToString(), DataCompareWindow, Resource.Logo);
      
      window.Activate();

      var view = window.GetView();
      // Binding only when the view has no model yet lets repeated Set as Source and Set as Target
      // calls reuse the existing window state; the cast assumes the view is the
      // AddInCompareControl created above.
      if (view.ViewModel == null)
      {
        view.ViewModel = addinControlViewModel;
        addinControlViewModel.View = (AddInCompareControl)view;
      }
    }

    private IObjectExplorerMenuHandler explorerMenuProvider;
    static string DataCompareCommand = "Data Compare";
    static string DataCompareWindow = "sytaTor Data Compare";
    private AddInCompareControlViewModel addinControlViewModel;
    private bool dropHandlerInitialized;
  }
}
