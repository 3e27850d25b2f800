/*
 * Connects the shell's property browser, status bar, standard commands, text editors and UI
 * contexts to the Visual Studio services reached through an IVsServiceProvider. Selection runs
 * through SetFrameSelection: it finds a frame's ITrackSelection, keeps only the components that
 * SelectableListFilter subscribers accept, pushes the result, and raises SelectionChanged on the
 * browser registered in ServiceManager.PropertyBrowser. The status bar wrapper sends text,
 * colours, caret position and progress to IVsStatusbar and keeps one progress cookie between
 * calls. VsContextService builds VsUIContext objects that tie named contexts to command UI context
 * cookies, and registers a fixed set of standard contexts before it loads cached state.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;

namespace Devart.Shell.Vs
{
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Property browser backed by the Visual Studio Properties window. The static helpers cast
	/// ServiceManager.PropertyBrowser to this type, so that registered service must be a
	/// VsPropertyBrowserService, or the cast throws InvalidCastException.
	/// </summary>
	internal sealed class VsPropertyBrowserService : IPropertyBrowserService
	{
		/// <summary>
		/// Properties tool window found at construction. It is null when the lookup fails or the
		/// found window is not a VsToolWindow.
		/// </summary>
		private VsToolWindow window;
		private IVsUIShell uiShell;
		/// <summary>
		/// Backing field of SelectionChanged. RaiseSelectionChanged invokes it after every
		/// selection that SetFrameSelection pushes.
		/// </summary>
		private BrowseObjectChangedEventHandler selectionChanged;
		/// <summary>
		/// Backing field of SelectableListFilter. IsSelectable consults it while the selectable
		/// list is built.
		/// </summary>
		private EventHandler<SelectableListFilterEventArgs> selectableListFilter;

		public VsPropertyBrowserService(IVsServiceProvider serviceProvider)
		{
			window = Devart.Shell.ServiceManager.Windows.FindToolWindow(VsToolWindowGuids.PropertiesWindow) as VsToolWindow;
			// Can be null if the shell service is missing. UpdateSelectedObject checks for null
			// before using it.
			uiShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
		}

		/// <summary>
		/// Pushes a selection to the frame's ITrackSelection. It returns early, with no event
		/// raised, when the frame is null, is the Properties window itself, exposes no frame
		/// service provider, or yields no ITrackSelection.
		/// </summary>
		public static void SetFrameSelection(IVsWindowFrame frame, System.Collections.ICollection objects)
		{
			if (frame == null) return;

			Guid persistenceSlot;
			frame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_GuidPersistenceSlot, out persistenceSlot);
			// Keeps the Properties window's own frame from ever being given a selection.
			if (persistenceSlot == VsToolWindowGuids.PropertiesWindow) return;

			Object property = null;
			System.IServiceProvider frameServices = null;
			// The frame hands back a COM IServiceProvider. It is wrapped in the managed
			// ServiceProvider so GetService can be called with a .NET type. Any other kind of
			// value leaves frameServices null.
			frame.GetProperty((int)__VSFPROPID.VSFPROPID_SPFrame, out property);
			if (property is Microsoft.VisualStudio.OLE.Interop.IServiceProvider)
				frameServices = new Microsoft.VisualStudio.Shell.ServiceProvider(property as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);

			if (frameServices == null) return;

			ITrackSelection trackSelection = null;
			// A failing GetService is not rethrown. The frame caption and the message are traced,
			// and trackSelection stays null, so the method returns below.
			try
			{
				trackSelection = (ITrackSelection)frameServices.GetService(typeof(STrackSelection));
			}
			catch (Exception ex)
			{
				frame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out property);
				Utils.Tracer.WriteLine(string.Format("Failed to retrieve TrackSelection for \"{0}\": {1}", property, ex.Message));
			}

			if (trackSelection == null) return;

			// Selected objects go through unchanged. The selectable list holds only the IComponent
			// items that pass the filter, or is null if none pass. After OnSelectChange, the
			// registered browser raises SelectionChanged with the same collection.
			SelectionContainer container = new SelectionContainer(false, false);
			container.SelectedObjects    = objects;
			container.SelectableObjects  = GetSelectableObjects(objects);
			trackSelection.OnSelectChange(container);
			((VsPropertyBrowserService)Devart.Shell.ServiceManager.PropertyBrowser).RaiseSelectionChanged(objects);
		}

		/// <summary>
		/// Returns null, not an empty list, when the input is null or when no item passes. Items
		/// that are not IComponent are skipped silently. For example, three components of which the
		/// filter rejects one give a two-element ArrayList.
		/// </summary>
		private static System.Collections.ICollection GetSelectableObjects(System.Collections.ICollection objects)
		{
			System.Collections.ArrayList selectable = null;
			if (objects == null) return null;
			System.Collections.IEnumerator enumerator = objects.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				IComponent component = enumerator.Current as IComponent;
				if (component != null && ((VsPropertyBrowserService)Devart.Shell.ServiceManager.PropertyBrowser).IsSelectable(component))
				{
					// The list is created only when the first accepted component appears. That is
					// why the method returns null when nothing is accepted.
					if (selectable == null)
						selectable = new System.Collections.ArrayList();
					selectable.Add(component);
				}
			}
			return selectable;
		}

		/// <summary>
		/// With no subscribers, every component counts as selectable. Otherwise each handler gets
		/// the component, its type's full name and the IDesignerHost from its site. The host is
		/// null when the component has no site.
		/// </summary>
		private bool IsSelectable(IComponent component)
		{
			if (selectableListFilter != null)
			{
				string fullName = component.GetType().FullName;
				IDesignerHost iDesignerHost = null;
				System.IServiceProvider site = component.Site;
				if (site != null)
					iDesignerHost = site.GetService(typeof(IDesignerHost)) as IDesignerHost;

				SelectableListFilterEventArgs args = new SelectableListFilterEventArgs(iDesignerHost, component, fullName);
				// All handlers of the multicast delegate share one args object. The Display value
				// left after the last handler runs decides the result.
				selectableListFilter(this, args);
				if (!args.Display)
					return false;
			}
			return true;
		}

		/// <summary>
		/// The selected collection is passed as the sender, and the event arguments are null.
		/// </summary>
		private void RaiseSelectionChanged(System.Collections.ICollection objects)
		{
			if (selectionChanged != null)
				selectionChanged(objects, null);
		}

		/// <summary>
		/// Always reports true. Assigned values are discarded.
		/// </summary>
		public bool AllowShowDescription
		{
			get {return true;}
			set { }
		}

		/// <summary>
		/// Reading or assigning this throws NotSupportedException. Selection is pushed per frame
		/// through SetFrameSelection.
		/// </summary>
		public object SelectedObject
		{
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Throws NotSupportedException like SelectedObject.
		/// </summary>
		public System.Collections.ICollection SelectedObjects
		{
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
		}

		public IWindow Window
		{
			get { return window; }
		}

    public void ClearSelectedObject()
    {
    }

		/// <summary>
		/// The flag is not used. The whole Properties window is asked to refresh, and nothing
		/// happens once Unload has cleared uiShell.
		/// </summary>
		public void UpdateSelectedObject(bool refreshCompleteGridRebuild)
		{
			if (uiShell != null)
				uiShell.RefreshPropertyBrowser(-1);
		}

		/// <summary>
		/// After this call, UpdateSelectedObject does nothing.
		/// </summary>
		public void Unload()
		{
			uiShell = null;
		}

    public event BrowseObjectChangedEventHandler SelectionChanged
    {
			// Explicit accessors store handlers in the backing fields, which IsSelectable and
			// RaiseSelectionChanged read.
			add    { selectionChanged = (BrowseObjectChangedEventHandler)Delegate.Combine(selectionChanged, value); }
			remove { selectionChanged = (BrowseObjectChangedEventHandler)Delegate.Remove(selectionChanged, value); }
    }

    public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter
    {
			add    { selectableListFilter = (EventHandler<SelectableListFilterEventArgs>)Delegate.Combine(selectableListFilter, value); }
			remove { selectableListFilter = (EventHandler<SelectableListFilterEventArgs>)Delegate.Remove(selectableListFilter, value); }
    }
	}
}

namespace Devart.Shell.Vs
{
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Forwards status bar requests to IVsStatusbar. A null provider throws ArgumentNullException,
	/// and the shell service is looked up once, here.
	/// </summary>
	internal class VsStatusBarService : IStatusBarService
	{
		private IVsStatusbar statusBar;
		private uint progressCookie;
		private System.Drawing.Bitmap animation;

		public VsStatusBarService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
					throw (new ArgumentNullException("serviceProvider"));

			// The direct cast throws InvalidCastException if the service does not implement
			// IVsStatusbar.
			statusBar = (IVsStatusbar)serviceProvider.GetService(typeof(SVsStatusbar));
		}

		public void SetText(string text)
		{
			statusBar.SetText(text);
		}

		/// <summary>
		/// Highlighted text uses the system highlight text colour on the highlight background. Both
		/// colours are converted to COLORREF first.
		/// </summary>
		public void SetText(string text, bool highlight)
		{
			if (!highlight)
				SetText(text);
			else
				statusBar.SetColorText(text, ToColorRef(SystemColors.HighlightText), ToColorRef(SystemColors.Highlight));
		}

		/// <summary>
		/// Turns GDI+ ARGB into COLORREF order (0x00BBGGRR) by moving blue up and red down. Green
		/// stays in place, and alpha is dropped. Example: 0xFF336699 gives red 0x33, green 0x6600
		/// and blue 0x990000, so the result is 0x996633.
		/// </summary>
		private static uint ToColorRef(Color color)
		{
			int argb = color.ToArgb();
			uint red = (uint)((argb & 0x00ff0000) >> 0x10);
			uint green = (uint)(argb & 0x0000ff00);
			return (uint)((argb & 0x000000ff) << 0x10) | green | red;
		}

		public System.Drawing.Bitmap Animation 
		{
			get { return animation; } 
			set { animation = value; } 
		}

		public void SetLineColumnChar(int line, int column, int character)
		{
			// SetLineColChar takes its values by ref as objects, so each int is boxed first.
			object lineValue = (object)line;
			object columnValue = (object)column;
			object charValue = (object)character;
			statusBar.SetLineColChar(ref lineValue, ref columnValue, ref charValue);
			statusBar.SetLineColChar(ref lineValue, ref columnValue, ref charValue);
		}

		/// <summary>
		/// The status bar writes progressCookie through ref. Keeping it in a field lets later calls
		/// address the same progress indicator. Negative counts wrap to large unsigned values in
		/// the casts.
		/// </summary>
		public void Progress(bool inProgress, string label, int complete, int total)
		{
			statusBar.Progress(ref progressCookie, inProgress ? 1 : 0, label, (uint)complete, (uint)total);
		}

		public void Clear()
		{
			statusBar.Clear();
		}
	}
}

namespace Devart.Shell.Vs
{
	using VSConstants = Microsoft.VisualStudio.VSConstants;

	/// <summary>
	/// Holds the standard shell command registrations. Register must run after
	/// ServiceManager.Commands holds an IVsCommandService, or the cast throws.
	/// </summary>
	internal sealed class VsStandardCommands
	{
    public static void Register()
    {
      IVsCommandService commands = (IVsCommandService)Devart.Shell.ServiceManager.Commands;
      Guid defaultGroup   = VSConstants.GUID_VSStandardCommandSet97;
      Guid standardGroup  = VSConstants.VSStd2K;
      // Each call binds a command id in the given command set to a name and a category. Most
      // entries use the GUID_VSStandardCommandSet97 set.
      commands.AddCommand(defaultGroup, 295, "Run", "Debugger");
      commands.AddCommand(defaultGroup, 179, "Stop", "Debugger");
      commands.AddCommand(defaultGroup, 180, "Break", "Debugger");
      commands.AddCommand(defaultGroup, 248, "StepInto", "Debugger");
      commands.AddCommand(defaultGroup, 249, "StepOver", "Debugger");
      commands.AddCommand(defaultGroup, 250, "StepOut", "Debugger");
      commands.AddCommand(defaultGroup, 243, "ShowCallStack", "Debugger");
      commands.AddCommand(defaultGroup, 241, "ShowWatches", "Debugger");
      commands.AddCommand(defaultGroup, 257, "ShowBreakpoints", "Debugger");
      commands.AddCommand(defaultGroup, 296, "Restart", "Debugger");
      commands.AddCommand(defaultGroup, 251, "RunToCursor", "Debugger");
      commands.AddCommand(defaultGroup, 375, "InsertBreakpoint", "Debugger");
      commands.AddCommand(defaultGroup, 252, "AddWatch", "Debugger");
      commands.AddCommand(defaultGroup, 338, "Rename", "Standard");
      commands.AddCommand(defaultGroup, 221, "NewFile", "Standard");
      commands.AddCommand(defaultGroup, 222, "Open", "Standard");
      commands.AddCommand(defaultGroup, 223, "Close", "Standard");
      commands.AddCommand(defaultGroup, 217, "OpenProject", "Standard");
      commands.AddCommand(defaultGroup, 219, "CloseProject", "Standard");
      commands.AddCommand(defaultGroup, 331, "Save", "Standard");
      commands.AddCommand(defaultGroup, 226, "SaveAs", "Standard");
      commands.AddCommand(defaultGroup, 224, "SaveAll", "Standard");
      commands.AddCommand(defaultGroup, 27, "Print", "Standard");
      commands.AddCommand(defaultGroup, 229, "Exit", "Standard");
      commands.AddCommand(defaultGroup, 16, "Cut", "Standard");
      commands.AddCommand(defaultGroup, 15, "Copy", "Standard");
      commands.AddCommand(defaultGroup, 26, "Paste", "Standard");
      commands.AddCommand(defaultGroup, 17, "Delete", "Standard");
      commands.AddCommand(defaultGroup, 43, "Undo", "Standard");
      commands.AddCommand(defaultGroup, 29, "Redo", "Standard");
      commands.AddCommand(defaultGroup, 31, "SelectAll", "Standard");
      commands.AddCommand(defaultGroup, 97, "Find", "TextEditor");
      commands.AddCommand(defaultGroup, 230, "Replace", "TextEditor");
      commands.AddCommand(defaultGroup, 277, "FindInFiles", "TextEditor");
      commands.AddCommand(defaultGroup, 278, "ReplaceInFiles", "TextEditor");
      commands.AddCommand(defaultGroup, 231, "GotoLine", "TextEditor");
      commands.AddCommand(defaultGroup, 236, "ShowErrorList", "Standard");
      commands.AddCommand(defaultGroup, 239, "ShowDocOutline", "Standard");
      commands.AddCommand(defaultGroup, 28, "ShowProperties", "Standard");
      commands.AddCommand(defaultGroup, 220, "AddNewFile", "Project");
      commands.AddCommand(defaultGroup, 244, "AddExFile", "Project");
      commands.AddCommand(defaultGroup, 245, "AddFolder", "Project");
      commands.AddCommand(defaultGroup, 413, "ProjectUnload", "Project");
      commands.AddCommand(defaultGroup, 412, "ProjectReload", "Project");
      commands.AddCommand(defaultGroup, 246, "ProjectSetAsStartup", "Project");
      // These two entries come from the VSStd2K set rather than the default set.
      commands.AddCommand(standardGroup, 1610, "CopyFullPath", "Standard");
      commands.AddCommand(standardGroup, 1642, "OpenContaningFolder", "Standard");
    }
	}
}

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Editor factory that serves the Sql, Xml and Plain editor types with VsCoreEditorPane. Every
	/// other type is left to the base service.
	/// </summary>
	internal sealed class VsTextEditorService : TextEditorService
	{
		public override object CreateEditor(TextEditorType editorType)
		{
			switch (editorType)
			{
				case TextEditorType.Sql:
				case TextEditorType.Xml:
				case TextEditorType.Plain:
					return new VsCoreEditorPane(editorType);
			}
			return base.CreateEditor(editorType);
		}
	}
}

namespace Devart.Shell.Vs
{
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// Named UI context bound to a command UI context cookie from IVsMonitorSelection. Activation
	/// and the active state are read from, and written to, that cookie.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Name={Name}, ID={Id}")]
	internal sealed class VsUIContext : BaseUIContext
	{
		private IVsMonitorSelection monitorSelection;
		private uint cookie;

		public VsUIContext(Guid id, string name, IUIContextHost host, IVsServiceProvider serviceProvider)
			: base(host, name, id)
		{
			monitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			// For Guid.Empty, no cookie is requested, so cookie keeps its default of zero.
			// Activate, Deactivate and IsActive then pass zero.
			if (id != Guid.Empty)
				monitorSelection.GetCmdUIContextCookie(ref id, out cookie);
		}

		 protected override void Activate()
		{
			monitorSelection.SetCmdUIContext(cookie, 1);
		}

		 protected override void Deactivate()
		{
			monitorSelection.SetCmdUIContext(cookie, 0);
		}

		/// <summary>
		/// Any nonzero value from IsCmdUIContextActive counts as active.
		/// </summary>
		public override bool IsActive
		{
      get
      {
        int active;
        monitorSelection.IsCmdUIContextActive(cookie, out active);
        if (active == 0)
          return false;
        return true;
      }
		}

		internal uint Cookie
		{
			get { return cookie; }
		}
	}
}

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Context service that creates VsUIContext instances sharing one service provider. It also
	/// notifies internal listeners before a context is switched.
	/// </summary>
	internal class VsContextService : ContextService
	{
		private IVsServiceProvider serviceProvider;

		public VsContextService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null) throw (new ArgumentNullException("serviceProvider"));

			this.serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Raised before base.SetUIContextActive, with the context and its requested state.
		/// </summary>
		internal event UIContextActivationHandler UIContextActivationChanging;

		public override void SetUIContextActive(string name, bool active)
		{
			// Listeners are told only when the name is non-null and UIContexts has a context under
			// it. The base call still runs in every case.
			if (UIContextActivationChanging != null && name != null)
			{
				IUIContext uIContext = UIContexts[name];
				if (uIContext != null)
					UIContextActivationChanging(uIContext, active);
			}

			base.SetUIContextActive(name, active);
		}

		protected override void Initialize()
		{
			base.Initialize();
      // The bar manager is read from the shared globals after base initialization. It must have
      // been stored under "BarManager" beforehand.
      this.BarManager = (DevExpress.XtraBars.BarManager)Devart.Shell.ServiceManager.Globals["BarManager"];
		}

		/// <summary>
		/// Every context this service creates is a VsUIContext using the provider given to the
		/// constructor.
		/// </summary>
		internal override IUIContext CreateContext(IUIContextHost host, string name, Guid id)
		{
			return new VsUIContext(id, name, host, serviceProvider);
		}

		public override void LoadFromCache(Stream stream)
		{
			// The standard contexts are registered first, so they already exist when the cached
			// state is read.
			RegisterStandardUIContexts();

			base.LoadFromCache(stream);
		}

		/// <summary>
		/// Registers each fixed standard context under its name with its command UI context GUID.
		/// Each registration goes through CreateContext and so gets its own cookie.
		/// </summary>
		private void RegisterStandardUIContexts()
		{
			RegisterUIContext("NotViewSourceMode",                             new Guid(0x7174C6A0, 0xB93D, 0x11D1, 0x9F, 0xF4, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("ClassViewSelectionNamespace",                   new Guid(0x48903663, 0xA165, 0x4E4B, 0x86, 0x7D, 0x90, 0x62, 0x2B, 0x1E, 0x6E, 0x9C));
			RegisterUIContext("ClassViewMultiSelectionNamespaces",             new Guid(0x010FA539, 0xD664, 0x45C2, 0xBD, 0x28, 0x7C, 0x36, 0xF2, 0xAA, 0xA8, 0x16));
			RegisterUIContext("ClassViewSelectionClass",                       new Guid(0xC5F62498, 0x4EEE, 0x423B, 0xB1, 0x2E, 0xEA, 0x6F, 0xB3, 0x21, 0x72, 0x15));
			RegisterUIContext("ClassViewMultiSelectionClasses",                new Guid(0x767AF915, 0x7282, 0x49DA, 0x80, 0x6E, 0x9A, 0xC9, 0x61, 0x4E, 0x78, 0xFC));
			RegisterUIContext("ClassViewSelectionMember",                      new Guid(0xAF5D60D7, 0x9F6C, 0x4824, 0x98, 0xE6, 0x07, 0x4E, 0x25, 0x87, 0x90, 0xF8));
			RegisterUIContext("ClassViewMultiSelectionMembers",                new Guid(0xC46D1701, 0x7623, 0x4BB2, 0xA7, 0xE2, 0xFB, 0x05, 0x9D, 0x2B, 0x33, 0xE9));
			RegisterUIContext("ClassViewMultiSelectionMixed",                  new Guid(0x5EE0E92B, 0x13BD, 0x491B, 0x95, 0x18, 0x40, 0xB2, 0x93, 0x6F, 0x5E, 0x21));
			RegisterUIContext("ClassViewSelectionPhysicalContainer",           new Guid(0x57816069, 0x31B7, 0x4D3A, 0x8B, 0x2C, 0x81, 0x95, 0xEB, 0x7D, 0x21, 0x6F));
			RegisterUIContext("ClassViewMultiSelectionPhysicalContainers",     new Guid(0xD584640A, 0x388C, 0x4E66, 0xBB, 0x81, 0x80, 0x96, 0x96, 0x20, 0xD4, 0x04));
			RegisterUIContext("ClassViewSelectionHierarchy",                   new Guid(0xF19997FD, 0x8C6E, 0x4972, 0x88, 0xBC, 0x06, 0x31, 0x81, 0xD4, 0xE8, 0x8C));
			RegisterUIContext("ClassViewSelectionMemberHierarchy",             new Guid(0x2D502DA9, 0x629C, 0x4293, 0x8B, 0x14, 0x13, 0x12, 0xF4, 0xEB, 0xD8, 0x9A));
			RegisterUIContext("ClassViewSelectionSupportsClassDesigner",       new Guid(0xC53A8676, 0x1A8F, 0x4673, 0x91, 0x47, 0x09, 0xA3, 0xE7, 0xD5, 0x6C, 0xDA));
			RegisterUIContext("DExploreApplicationObject",                     new Guid(0x639F725F, 0x1B2D, 0x4831, 0xA9, 0xFD, 0x87, 0x48, 0x47, 0x68, 0x20, 0x10));
			RegisterUIContext("VSDesignerPackage",                             new Guid(0x8D8529D3, 0x625D, 0x4496, 0x83, 0x54, 0x3D, 0xAD, 0x63, 0x0E, 0xCC, 0x1B));
			RegisterUIContext("ServerExpIcon",                                 new Guid(0x640F725F, 0x1B2D, 0x4831, 0xA9, 0xFD, 0x87, 0x48, 0x47, 0x68, 0x20, 0x10));
			RegisterUIContext("TeamProjectCmdUIContext",                       new Guid(0x07CA8E98, 0xFF14, 0x4E5E, 0x9C, 0x4D, 0x95, 0x9C, 0x08, 0x1B, 0x5E, 0x47));
			RegisterUIContext("TeamExplorerSharedCmdSet",                      new Guid(0x3F5A3E02, 0xAF62, 0x4C13, 0x8D, 0x8A, 0xA5, 0x68, 0xEC, 0xAE, 0x23, 0x8B));
			RegisterUIContext("RefactorIcon",                                  new Guid(0x5D7E7F67, 0xA63F, 0x46EE, 0x84, 0xF1, 0x99, 0x0B, 0x2C, 0xAB, 0x23, 0xF3));
			RegisterUIContext("SE_MenuGroup",                                  new Guid(0x74D21310, 0x2AEE, 0x11D1, 0x8B, 0xFB, 0x00, 0xA0, 0xC9, 0x0F, 0x26, 0xF7));
			RegisterUIContext("SE_CommandID",                                  new Guid(0x74D21311, 0x2AEE, 0x11D1, 0x8B, 0xFB, 0x00, 0xA0, 0xC9, 0x0F, 0x26, 0xF7));
			RegisterUIContext("AppidSupportsConnectToServer",                  new Guid(0x9BF70368, 0xF5F7, 0x4DDF, 0x8C, 0xD2, 0xFB, 0x27, 0xFB, 0xE0, 0xBD, 0x9C));
			RegisterUIContext("SolutionBuilding",                              new Guid(0xADFC4E60, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("Debugging",                                     new Guid(0xADFC4E61, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("FullScreenMode",                                new Guid(0xADFC4E62, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("DesignMode",                                    new Guid(0xADFC4E63, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("NoSolution",                                    new Guid(0xADFC4E64, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("SolutionExists",                                new Guid(0xF1536EF8, 0x92EC, 0x443C, 0x9E, 0xD7, 0xFD, 0xAD, 0xF1, 0x50, 0xDA, 0x82));
			RegisterUIContext("EmptySolution",                                 new Guid(0xADFC4E65, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("SolutionHasSingleProject",                      new Guid(0xADFC4E66, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("SolutionHasMultipleProjects",                   new Guid(0x93694FA0, 0x0397, 0x11D1, 0x9F, 0x4E, 0x00, 0xA0, 0xC9, 0x11, 0x00, 0x4F));
			RegisterUIContext("CodeWindow",                                    new Guid(0x8FE2DF1D, 0xE0DA, 0x4EBE, 0x9D, 0x5C, 0x41, 0x5D, 0x40, 0xE4, 0x87, 0xB5));
			RegisterUIContext("NotBuildingAndNotDebugging",                    new Guid(0x48EA4A80, 0xF14E, 0x4107, 0x88, 0xFA, 0x8D, 0x00, 0x16, 0xF3, 0x0B, 0x9C));
			RegisterUIContext("SolutionExistsAndNotBuildingAndNotDebugging",   new Guid(0xD0E4DEEC, 0x1B53, 0x4CDA, 0x85, 0x59, 0xD4, 0x54, 0x58, 0x3A, 0xD2, 0x3B));
		}
	}
}
