/*
 * Keeps the shell-wide selection shown in the property browser window. Every change goes through
 * SetSelection, which skips an unchanged selection, snapshots the old contents, refills one shared
 * list, refreshes the hosted control if it exists, and raises SelectionChanged.
 * UpdateSelectedObject pulls the selection from the active window, either queued on
 * ServiceManager.SyncInvoke or at once, and updatePending merges repeated requests.
 * FilterComponent lets subscribers hide components or rename their type in the control's list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
	internal class PropertyBrowserService: IPropertyBrowserService
	{
		private IToolWindow toolWindow;
		/// <summary>
		/// SelectedObjects returns this same instance, which is refilled in place, so callers see
		/// later changes.
		/// </summary>
		private ArrayList selectedObjects;
		/// <summary>
		/// Set by each UpdateSelectedObject call and cleared by the first refresh that runs, so
		/// queued duplicates return early.
		/// </summary>
		private bool updatePending;
		private bool allowShowDescription;
		private EventHandler<SelectableListFilterEventArgs> selectableListFilter;
		private BrowseObjectChangedEventHandler selectionChanged;

		public PropertyBrowserService()
		{
			AllowShowDescription = true;
			toolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.PropertyBrowser);
			selectedObjects = new ArrayList();
		}
		
		/// <summary>
		/// With no subscribers, every component is shown with a null name. Otherwise handlers start
		/// from the full type name and may hide the component or replace TypeName.
		/// </summary>
		internal bool FilterComponent(IComponent component, out string fullName)
		{
			fullName = null;
			if (selectableListFilter != null)
			{
				fullName = component.GetType().FullName;
				IDesignerHost host = null;
				IServiceProvider serviceProvider = component.Site;
				if (serviceProvider != null)
					host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost; 
				SelectableListFilterEventArgs args = new SelectableListFilterEventArgs(host, component, fullName);
				selectableListFilter(this, args);
				if (!args.Display)
					return false;
				fullName = args.TypeName;
			}
			return true;
		}

		private void SetSelection(object selectedObject, bool multiple, bool forceRefreshProperties)
		{
			ICollection oldObjects;
			if (!forceRefreshProperties)
			{
				// Passing this service's own list back as the new selection changes nothing.
				if (multiple && selectedObjects == selectedObject)
					return;
				// Single-item shortcut: with the current selection [a], setting a or a one-item
				// list holding a returns early.
				if (selectedObjects.Count == 1)
				{
					if (selectedObjects[0] == selectedObject)
						return;
					IList list = selectedObject as IList;
					if (list != null && list.Count == 1)
						if (list[0] == selectedObjects[0])
							return;
				}
			}
			// Snapshot taken before clearing, so SelectionChanged receives the previous contents.
			oldObjects = selectedObjects.Clone() as ICollection;
			selectedObjects.Clear();
			if (selectedObject != null)
			{
				if (multiple)
					selectedObjects.AddRange(selectedObject as ICollection);
				else
					selectedObjects.Add(selectedObject);
			}
			// The control is refreshed only once it exists; otherwise it loads the selection
			// itself when its handle is created.
			if (toolWindow != null && toolWindow.IsControlCreated)
				(toolWindow.HostedControl as PropertyBrowserControl).RefreshProperties();
			if (selectionChanged != null)
				selectionChanged(selectedObjects as ICollection, oldObjects);	
		}

		#region IPropertyBrowserService Members
		public bool AllowShowDescription
		{
			get { return allowShowDescription; }
			set { allowShowDescription = value; }
		}

		public object SelectedObject
		{
			get
			{
				if (selectedObjects.Count > 0)
					return selectedObjects[0];
				return null;
			}
			set
			{
				SetSelection(value, false, false);
			}
		}

		public ICollection SelectedObjects
		{
			get { return selectedObjects; }
			set 
			{ 
				SetSelection(value, true, false); 
			}
		}

		public IWindow Window
		{
			get { return toolWindow; }
		}

		public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter
		{
			add { selectableListFilter += value; }
			remove { selectableListFilter -= value; }
		}

		public void ClearSelectedObject()
		{
			SetSelection(null, false, false);
		}

		/// <summary>
		/// With false, the refresh is queued through BeginInvoke, and several calls before it runs
		/// do the work once. While the shell is unloading only the flag is set.
		/// </summary>
		public void UpdateSelectedObject(bool forceRefreshProperties)
		{
			updatePending = true;
			if (ServiceManager.IsUnloading)
				return;
			if (!forceRefreshProperties)
			{
				((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(new Action<bool>(RefreshProperties),
					new object[] { forceRefreshProperties });
				return;
			}
			RefreshProperties(forceRefreshProperties);
		}

		private void RefreshProperties(bool forceRefreshProperties)
		{
			if (!updatePending)
				return;
			updatePending = false;
			object newSelection = null;
			// An active window that is not a container yields null, which clears the selection.
			ISelectedObjectsContainer container = ServiceManager.Windows.ActiveWindow as ISelectedObjectsContainer;
			if (container != null)
			{
				// When the browser itself is active, a copy of the current selection is passed.
				// The copy is a different list, so a selection of several objects is refilled and
				// pushed again.
				if (container == toolWindow)
					newSelection = selectedObjects.Clone();
				else
					newSelection = container.SelectedObjects;
			}
			SetSelection(newSelection, true, forceRefreshProperties);
		}

		public event Devart.Shell.BrowseObjectChangedEventHandler SelectionChanged
		{
			add { selectionChanged += value; }
			remove { selectionChanged -= value; }
		}
		#endregion
	}
}
