/*
 * Keeps the shell's current selection in a private buffer and raises SelectionChanged when it
 * changes. A one-second timer runs only while the active window is an ISelectedObjectsContainer
 * other than the property browser. Each tick posts SetSelectedObjects through SyncInvoke, and that
 * call copies the active window's selection into the buffer. Unchanged selections raise no event.
 * Through FilterComponent, SelectableListFilter subscribers can hide components from the browser's
 * list or rename their types.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Devart.Shell
{
	class PropertyBrowserService : IPropertyBrowserService
	{
		#region IPropertyBrowserService implementation
		public PropertyBrowserService()
		{
			// Enabled starts true; the browser control adds its description button only while it
			// is true.
			Enabled = true;
			bufferCollection = new ArrayList();
			windowPropertyBrowser = ServiceManager.Windows.FindToolWindow(ShellToolWindows.PropertyBrowser);
			ServiceManager.Windows.WindowActivated += OnWindowActivated;
			refreshSelectionTimer = new Timer();
			refreshSelectionTimer.Interval = SelectionTimerMilliseconds;
			refreshSelectionTimer.Tick += OnRefreshSelectionTick;
			refreshSelectionTimer.Enabled = false;
		}

		public event EventHandler SelectionChanged;

		public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter;

		internal bool FilterComponent(IComponent component, out string typeName)
		{
			typeName = null;
			// With no subscribers, every component is listed and no type name is supplied.
			if (SelectableListFilter != null)
			{
				typeName = component.GetType().FullName;
				IDesignerHost host = null;
				IServiceProvider provider = component.Site;
				if (provider != null)
				{
					host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
				SelectableListFilterEventArgs e = new SelectableListFilterEventArgs(host, component, typeName);
				SelectableListFilter(this, e);
				// Any handler that sets Display to false excludes the component; otherwise the
				// TypeName left in the event args is used.
				if (!e.Display)
					return false;
				typeName = e.TypeName;
			}
			return true;
		}

		/// <summary>
		/// Stores a copy of the new selection and raises SelectionChanged. Unless allowEqual is
		/// set, a collection holding the same items or the same single object, whether bare or in a
		/// one-item list, is ignored.
		/// </summary>
		private void DoSelectionChanged(object objectParam, bool allowEqual)
		{
			ICollection newSelection = objectParam as ICollection;
			bool isCollection = (newSelection != null);
			if (!allowEqual)
			{
				// Equality is by reference and position; e.g. buffer [a] with a new value of a or
				// [a] returns without an event.
				if (isCollection && SameAsBuffer(newSelection))
					return;
				if (bufferCollection.Count == 1)
				{
					if (bufferCollection[0] == objectParam)
						return;
					IList l = objectParam as IList;
					if (l != null && l.Count == 1 && l[0] == bufferCollection[0])
						return;
				}
			}
			// Items are copied into the buffer, so later changes to the caller's collection do not
			// alter it; a null value just clears the buffer and still raises the event.
			bufferCollection.Clear();
			if (objectParam != null)
			{
				if (isCollection)
					bufferCollection.AddRange(newSelection);
				else
					bufferCollection.Add(objectParam);
			}
			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private bool SameAsBuffer(ICollection selection)
		{
			if (selection.Count != bufferCollection.Count)
				return false;
			int i = 0;
			foreach (object item in selection)
			{
				if (item != bufferCollection[i++])
					return false;
			}
			return true;
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public object LastSelectedObject
		{
			get
			{
				if (bufferCollection.Count == 0)
					return null;
				else
					return bufferCollection[0];
			}
			set { DoSelectionChanged(value, false); }
		}

		public ICollection SelectedObjects
		{
			// Returns the live buffer, so holders see later selection changes.
			get { return bufferCollection; }
			set { DoSelectionChanged(value, false); }
		}

		#endregion

		private void HandleWindowActivation(bool isLater)
		{
			// Set before posting, so several posted calls that pile up before the first runs
			// produce a single refresh; the flag is set even while the shell is unloading.
			delayedSetSelectedObjects = true;
			if (ServiceManager.IsUnloading)
				return;
			// A tick passes false: the refresh is posted through SyncInvoke and compares against
			// the buffer. With true, it runs at once and raises the event even for an unchanged
			// selection.
			if (!isLater)
			{
				((System.ComponentModel.ISynchronizeInvoke)(ServiceManager.SyncInvoke)).BeginInvoke(
					(System.Action<bool>)SetSelectedObjects, new object[] { isLater });
				return;
			}
			SetSelectedObjects(isLater);
		}

		private void SetSelectedObjects(bool allowEqual)
		{
			if (!delayedSetSelectedObjects)
				return;
			delayedSetSelectedObjects = false;

			ISelectedObjectsContainer objectsContainer = ServiceManager.Windows.ActiveWindow as ISelectedObjectsContainer;
			if (objectsContainer != null)
			{
				DoSelectionChanged(objectsContainer.SelectedObjects, allowEqual);
			}
		}

		private void OnWindowActivated(IWindow window)
		{
			ISelectedObjectsContainer objectsContainer = window as ISelectedObjectsContainer;
			// The timer stops whenever the active window offers no selection, or is the property
			// browser itself, so the browser's own activation does not replace the selection.
			refreshSelectionTimer.Enabled = (objectsContainer != null) && (objectsContainer != this.windowPropertyBrowser);
		}
		private void OnRefreshSelectionTick(object sender, EventArgs s)
		{
			HandleWindowActivation(false);
		}

		#region Private fields
		private ArrayList bufferCollection;
		private bool enabled;
		private bool delayedSetSelectedObjects;
		private IWindow windowPropertyBrowser;
		private Timer refreshSelectionTimer;
		#endregion

		const int SelectionTimerMilliseconds = 1000;
	}
}
