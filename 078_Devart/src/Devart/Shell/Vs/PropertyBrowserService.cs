/*
 * Sends a tool window's selected components to the Visual Studio property browser and lets
 * subscribers filter which of them can be selected. OnSelectChange finds the window frame's
 * selection tracker and builds a selection container. It fills the selectable list through
 * MatchFilter, then raises SelectionChanged on the service registered as
 * ServiceManager.PropertyBrowser. That registered service must be this class, because the static
 * methods cast to it. Most direct selection members are not supported.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Reflection;
using Devart.Shell;
using Devart.Shell.Utils;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Devart.Shell.Vs
{
	internal sealed class PropertyBrowserService : IPropertyBrowserService, IService
	{
		private const int FramePropGuidPersistenceSlot = -5000;
		private const int FramePropServiceProvider = -3002;
		private const int FramePropCaption = -3004;

		private IToolWindow propBrowser;
		private IVsUIShell uiShell;

		public PropertyBrowserService(IVsServiceProvider serviceProvider)
		{
			propBrowser = ServiceManager.Windows.FindToolWindow(ToolWindows.PropertyBrowser)
				as IToolWindow;

			uiShell = ((IServiceProvider)serviceProvider).GetService(typeof(SVsUIShell)) as IVsUIShell;
		}

		/// <summary>
		/// Does nothing for a null frame, for the property browser's own frame, or when the frame
		/// exposes no OLE service provider or no selection tracker.
		/// </summary>
		public static void OnSelectChange(IVsWindowFrame windowFrame, ICollection components)
		{
			if (windowFrame == null) return;

			Guid destWinGuid;
			windowFrame.GetGuidProperty(FramePropGuidPersistenceSlot, out destWinGuid);
			if (destWinGuid == ToolWindows.PropertyBrowser) return;

			object value = null;
			IServiceProvider serviceProvider = null;

			// displayed window is tool window
			windowFrame.GetProperty(FramePropServiceProvider, out value);
			if (value is IOleServiceProvider)
				serviceProvider = new ServiceProvider(value as IOleServiceProvider);

			if (serviceProvider == null) return;

			ITrackSelection trackSel = null;
			try
			{
#pragma warning disable 612,618
				trackSel = (ITrackSelection)serviceProvider.GetService(typeof(STrackSelection));
#pragma warning restore 612,618
			}
			catch (Exception e)
			{
				windowFrame.GetProperty(FramePropCaption, out value);
				Tracer.WriteLine(String.Format("Failed to retrieve TrackSelection for \"{0}\": {1}", value, e.Message));
			}
			if (trackSel == null) return;	// do not set selection for objects that do not support it

			// Selected objects are all components as given, while selectable objects are only the
			// components that pass the filter.
			SelectionContainer container = new SelectionContainer(false, false);
			container.SelectedObjects = components;
			container.SelectableObjects = GetSelectableObjects(components);

			trackSel.OnSelectChange(container);

			((PropertyBrowserService)ServiceManager.PropertyBrowser).PropertyBrowserSelected(components);
		}

		/// <summary>
		/// Keeps the IComponent items that pass MatchFilter and skips other objects. It returns
		/// null, not an empty list, for null input or when nothing matches.
		/// </summary>
		private static ICollection GetSelectableObjects(ICollection components)
		{
			ArrayList a = null;

			if (components == null) return null;

			IEnumerator enumerator = components.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				IComponent component = enumerator.Current as IComponent;
				if (component != null
					&& ((PropertyBrowserService)ServiceManager.PropertyBrowser).MatchFilter(component))
				{
					if (a == null)
						a = new ArrayList();

					a.Add(component);
				}
			}
			return a;
		}

		/// <summary>
		/// Every component matches when no filter is attached. Otherwise every handler receives the
		/// same event args, so the Display value left by the last handler decides.
		/// </summary>
		private bool MatchFilter(IComponent component)
		{
			if (SelectableListFilter != null)
			{
				// call filter
				string typeName = component.GetType().FullName;
				IDesignerHost designer = null;
				ISite componentSite = component.Site;
				if (componentSite != null)
					designer = componentSite.GetService(typeof(IDesignerHost)) as IDesignerHost;
				SelectableListFilterEventArgs e = new SelectableListFilterEventArgs(designer, component, typeName);
				SelectableListFilter(this, e);

				if (!e.Display) return false;
			}

			return true;
		}

		private void PropertyBrowserSelected(ICollection components)
		{
			if (SelectionChanged != null)
				SelectionChanged(components, null);
		}

		#region IPropertyBrowserService Members

		public bool AllowShowDescription
		{
			// Always true; values assigned to this property are discarded.
			get { return true; }
			set { }
		}

		public object SelectedObject
		{
			get
			{
				// Direct selection is not supported; selection reaches the browser only through
				// OnSelectChange.
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public ICollection SelectedObjects
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public IWindow Window
		{
			get { return propBrowser; }
		}

		public void ClearSelectedObject()
		{
		}

		public void UpdateSelectedObject(bool requestParse)
		{
			// requestParse is not used; the browser is refreshed whenever the shell interface is
			// still held.
			if (uiShell != null)
				uiShell.RefreshPropertyBrowser(-1);
		}
		#endregion

		public void Unload()
		{
			uiShell = null;
		}

		public event BrowseObjectChangedEventHandler SelectionChanged;
		public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter;
	}
}
