/*
 * Keeps the property browser's current selection in an ArrayList and pushes every change to the
 * hosted PropertyBrowserControl and to SelectionChanged listeners. Selections arrive through the
 * setters or through UpdateSelectedObject, which reads the active window's
 * ISelectedObjectsContainer, either at once or queued through SyncInvoke. SelectableListFilter
 * subscribers decide which components the control lists and what type name it shows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Devart.Shell.Studio
{
	internal class PropertyBrowserService : IPropertyBrowserService
	{
		#region Fields

		private IToolWindow window;
		private ArrayList selectedObjects;
		private bool allowShowDescription;
		/// <summary>
		/// Set by each UpdateSelectedObject call and cleared by the first run, so several queued
		/// requests do the work only once.
		/// </summary>
		private bool updateRequired;

		#endregion Fields

		#region Constructors

		public PropertyBrowserService()
		{
			allowShowDescription = true;
			window = ServiceManager.Windows.FindToolWindow(ShellToolWindows.PropertyBrowser);
			selectedObjects = new ArrayList();
		}

		#endregion Constructors

		#region Events

		public event BrowseObjectChangedEventHandler SelectionChanged;
		public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter;

		#endregion Events

		#region Methods

		/// <summary>
		/// With no subscribers every component is listed with a null type name; otherwise the
		/// handler starts from the full type name and the site's IDesignerHost, and may hide the
		/// component or replace the name.
		/// </summary>
		internal bool OnComponentListFilter(IComponent component, out string typeName)
		{
			typeName = null;

			if (SelectableListFilter != null)
			{
				typeName = component.GetType().FullName;
				IDesignerHost host = null;
				IServiceProvider serviceProvider = component.Site;
				if (serviceProvider != null)
				{
					host = (IDesignerHost)serviceProvider.GetService(typeof(IDesignerHost));
				}

				SelectableListFilterEventArgs e = new SelectableListFilterEventArgs(host, component, typeName);
				SelectableListFilter(this, e);

				if (!e.Display)
				{
				    return false;
				}

				typeName = e.TypeName;
			}
			return true;
		}

		/// <summary>
		/// Unless forced, an unchanged selection returns early: the same collection instance, or a
		/// single current object a that receives a or a one-element list [a]. The old contents are
		/// copied before clearing so listeners get both.
		/// </summary>
		private void SetSelectedObjects(object selection, bool addAsCollection, bool force)
		{
			ICollection oldSel;
			if (!force)
			{
				if (addAsCollection && (selectedObjects == selection))
				{
					return;
				}
				if (selectedObjects.Count == 1)
				{
					if (selectedObjects[0] == selection)
					{
						return;
					}
					IList l = selection as IList;
					if ((l != null) && (l.Count == 1) && (l[0] == selectedObjects[0]))
					{
						return;
					}
				}
			}
			oldSel = selectedObjects.Clone() as ICollection;
			selectedObjects.Clear();
			if (selection != null)
			{
				if (addAsCollection)
				{
					selectedObjects.AddRange(selection as ICollection);
				}
				else
				{
					selectedObjects.Add(selection);
				}
			}

			// Update the property manager's selection
			if ((window != null) && window.IsControlCreated)
			{
                ((PropertyBrowserControl)(window.HostedControl)).UpdateControls();
			}

			if (SelectionChanged != null)
			{
				SelectionChanged(selectedObjects, oldSel);
			}
		}

		#endregion Methods

		#region Properties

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
				{
					return selectedObjects[0];
				}
				return null;
			}
			set { SetSelectedObjects(value, false, false); }
		}

		public ICollection SelectedObjects
		{
			// Returns the internal list itself, not a copy.
			get { return selectedObjects; }
			set { SetSelectedObjects(value, true, false); }
		}

		public IWindow Window
		{
			get { return window; }
		}

		#endregion Properties

		#region Methods

		public void ClearSelectedObject()
		{
			SetSelectedObjects(null, false, false);
		}

		/// <summary>
		/// The flag is set first; during unloading nothing more happens. A non-forced request is
		/// queued through BeginInvoke, a forced one runs now.
		/// </summary>
		public void UpdateSelectedObject(bool force)
		{
			updateRequired = true;
			if (ServiceManager.IsUnloading)
			{
				return;
			}

			if (!force)
			{
				ServiceManager.SyncInvoke.BeginInvoke(new Action<bool>(UpdateSelectedObjectInternal), new object[] { force });
			}
			else
			{
				UpdateSelectedObjectInternal(force);
			}
		}

		private void UpdateSelectedObjectInternal(bool force)
		{
			if (!updateRequired)
			{
				return;
			}
			updateRequired = false;

			object selObj = null;
			// When the active window is no selection container, selObj stays null and the
			// selection is cleared.
			ISelectedObjectsContainer container = ServiceManager.Windows.ActiveWindow as ISelectedObjectsContainer;
			if (container != null)
			{
				if (container == window)
				{
					// The browser window's own list is cloned because SetSelectedObjects clears
					// selectedObjects before copying from the source; the copy also gets past its
					// same-instance check.
					selObj = selectedObjects.Clone();
				}
				else
				{
					selObj = container.SelectedObjects;
				}
			}
			SetSelectedObjects(selObj, true, force);
		}

		#endregion Methods
	}
}
