/*
 * Hosts the schema compare tool inside the IDE. Attach adds a Schema Compare menu with Set as
 * Source and Set as Target to database nodes of the object explorer, and it creates the view model
 * those commands share. Each command resolves the drag-drop handler once, then opens or activates
 * the compare tool window. It binds the view model to the window's view if that view has none, and
 * hands the selected node to the matching side unless that side is busy. Attach must run before
 * either command, since both use its view model.
 */
using Devart.SytaTor.Integration;
using EnvDTE;
using EnvDTE80;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;
using Devart.SytaTor.Integration.UI;
using Devart.SytaTor.SqlServer.Addin.Shell;
using Devart.SytaTor.ZalbeLia.Integration;
using Devart.SytaTor.DbObjectModels.Controllers.Crud;
using Devart.SytaTor.Integration.Interfaces;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using NodeType = Devart.SytaTor.Integration.Interfaces.NodeType;

namespace Devart.SytaTor.SqlSchemaCompare.Integration
{
    [Guid("011FC400-086D-48E2-A9C1-C015EA7FD660")]
	[Devart.Shell.Common.Module("011FC400-086D-48E2-A9C1-C015EA7FD660", true)]
    public class SqlSchemaCompareShell : AddInShell
    {
        public SqlSchemaCompareShell(AddInInitParameters initParams)
			: base(initParams)
        {
        }

        protected string ProductAssemblyName
        {
            get { return "schemacompare.exe"; }
        }

        public override void Attach()
        {
			base.Attach();
			Image mainImage = ServiceManager.Images.GetImage(10611);

			// One view model serves every activation of the window; Dispose releases it before the
			// base shell.
			addinControlViewModel = new AddInCompareControlViewModel(ProductInfo);

            addinControlViewModel.Edition = string.Empty;
            addinControlViewModel.ProductNameLine1 = SchemaCompareWindow;
            addinControlViewModel.ProductNameLine2 = "for SQL Server";

			explorerMenuProvider = ServiceManager.GetService<IObjectExplorerMenuHandler>();

			IDbExplorerMenuItem menu = explorerMenuProvider.AddMenuItem(SchemaCompareCommand, mainImage, NodeType.Database, null);
			explorerMenuProvider.AddSubMenuItem(menu, "Set as Source", null, SetSource);
			explorerMenuProvider.AddSubMenuItem(menu, "Set as Target", null, SetTarget);

			explorerMenuProvider.Start();
        }       

        public override void Dispose()
        {
            if(addinControlViewModel != null)
            {
                addinControlViewModel.Dispose();
                addinControlViewModel = null;
            }

            base.Dispose();
        }
        
        public override void RegisterShortcuts(IShortcutRegistrator registrator)
        {
        }

		/// <summary>
		/// Reports every product info passed in as not registered.
		/// </summary>
		protected internal override bool IsRegisteredProduct(IProductInfo productInfo)
		{
			return false;
		}

		void SetSource(object sender, EventArgs e)
		{
			InitializeDragDropHandler();

			ActivateNewWindow();
			var selectedNode = ((IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>()).GetSelectedNode();
			// A side that is still busy keeps its current node, and the command then only brings
			// up the window.
			if (!addinControlViewModel.IsSourceBusy)
				addinControlViewModel.SourceNode = selectedNode;
        }

		void SetTarget(object sender, EventArgs e)
		{
			InitializeDragDropHandler();

			ActivateNewWindow();
			var selectedNode = ((IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>()).GetSelectedNode();
			if (!addinControlViewModel.IsTargetBusy)
				addinControlViewModel.TargetNode = selectedNode;
        }

		private void InitializeDragDropHandler()
		{
			if (!dragDropInitialized)
			{
				// The result is not kept, and only the lookup is needed; the flag limits it to the
				// first command.
				ServiceManager.GetService<IObjectExplorerDragDropHandler>();
				dragDropInitialized = true;
			}
		}

		void ActivateNewWindow()
		{
			var integratedServiceProvider = (IntegratedServiceProvider)ServiceManager.GetService<IIntegratedServiceProvider>();
			var toolWnd = ServiceManager.GetService<IToolWindowManager>();
			// The manager is initialized with the add-in and the IDE object on every activation,
			// before the window is created.
			toolWnd.Initialize(integratedServiceProvider.GetService<AddIn>(), integratedServiceProvider.GetService<DTE2>());

			var wnd = toolWnd.Create(typeof(AddInCompareControl), typeof(AddInCompareControl).GUID.ToString(), SchemaCompareWindow, Resource.Logo);
			wnd.Activate();
			IAddinView view = wnd.GetView();
			// The view model is attached only when the view has none, so later activations leave
			// the existing binding and the view model's View unchanged.
			if (view.ViewModel == null)
			{
				view.ViewModel = addinControlViewModel;
				addinControlViewModel.View = (AddInCompareControl)view;
			}
		}

        private static string SchemaCompareCommand = "Schema Compare";
        private static string SchemaCompareWindow = "sytaTor Schema Compare";

        private AddInCompareControlViewModel addinControlViewModel;
		private IObjectExplorerMenuHandler explorerMenuProvider;
    	private bool dragDropInitialized = false;
    }
}
