/*
 * Pushes a set of objects into the Visual Studio Properties window through the selection-tracking
 * service of a window frame, and lets subscribers filter the selectable list and hear of the new
 * selection. The static SelectObjects builds a SelectionContainer and filters candidates through
 * TransformSelectableObjects and OnSelectableListFilter. Both the filter and the SelectionChanged
 * event run on the instance registered as ServiceManager.PropertyBrowser. That instance also holds
 * the shell UI service, which is used for refreshes until Unload clears it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.Shell.Vs;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

internal sealed class PropertyBrowserService : IPropertyBrowserService, IService
{
	private const int DISPID_UNKNOWN = -1;

	#region Fields
	/// <summary>
	/// Property browser tool window found at construction; null if the lookup fails or finds a
	/// window that is not a VsToolWindow.
	/// </summary>
	VsToolWindow vspb;
	BrowseObjectChangedEventHandler onSelectionChanged;
	/// <summary>
	/// When this is null, every component passes the selectable-list filter.
	/// </summary>
	EventHandler<SelectableListFilterEventArgs> onFilter;
	Microsoft.VisualStudio.Shell.Interop.IVsUIShell uiShell;
	#endregion

	#region Constructor(s)
	public PropertyBrowserService(IVsServiceProvider serviceProvider)
	{           
		vspb = ServiceManager.Windows.FindToolWindow(ShellWindowIds.VS_IPROPERTY_BROWSER_TOOL) as VsToolWindow;
		uiShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
	}
	#endregion

	/// <summary>
	/// Returns early for a null frame and for the property browser's own frame, recognised by its
	/// persistence slot GUID.
	/// </summary>
	public static void SelectObjects(Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame frame, ICollection objects)
	{
		if (frame == null)
			return;
		Guid frameGuid;
		frame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_GuidPersistenceSlot, out frameGuid);
		if (frameGuid == ShellWindowIds.VS_IPROPERTY_BROWSER_TOOL)
			return;
		object obj = null;
		System.IServiceProvider serviceProvider = null;
		// Only a COM service provider is wrapped in the managed ServiceProvider for a typed
		// GetService; any other object leaves serviceProvider null and ends the method.
		frame.GetProperty((int)__VSFPROPID.VSFPROPID_SPFrame, out obj);
		if (obj is Microsoft.VisualStudio.OLE.Interop.IServiceProvider)
		{
			serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(obj as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
		}
		if (serviceProvider == null)
			return;
		ITrackSelection trackSelection = null;
		try
		{
			// A failure is traced with the frame caption, reusing obj, and then ends the method
			// through the null check below.
			trackSelection = (ITrackSelection)serviceProvider.GetService(typeof(STrackSelection));
		}
		catch (Exception ex)
		{
			frame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out obj);
			Devart.Shell.Utils.Tracer.WriteLine(String.Format("Failed to retrieve TrackSelection for \"{0}\": {1}", obj, ex.Message));
		}
		if (trackSelection == null)
			return;
		// SelectedObjects gets the caller's full set, while SelectableObjects gets only the
		// components the filter accepts, or null when none do.
		Microsoft.VisualStudio.Shell.SelectionContainer selectableObjects = new Microsoft.VisualStudio.Shell.SelectionContainer(false, false);
		selectableObjects.SelectedObjects = objects;
		selectableObjects.SelectableObjects = TransformSelectableObjects(objects);
		// After the selection service is notified, SelectionChanged subscribers receive the same
		// collection; the cast needs ServiceManager.PropertyBrowser to be this class.
		trackSelection.OnSelectChange(selectableObjects);
		((PropertyBrowserService)ServiceManager.PropertyBrowser).OnSelectionChanged(objects);
	}
	/// <summary>
	/// Keeps only IComponent items the filter accepts. The list is created on the first match, so
	/// an empty or fully rejected input returns null. Example: components A and B plus a string,
	/// with B rejected, yields a list holding only A.
	/// </summary>
	private static ICollection TransformSelectableObjects(ICollection selectableObjects)
	{
		ArrayList filteredObjects = null;
		if (selectableObjects == null)
			return null;

		IEnumerator items = selectableObjects.GetEnumerator();
		items.Reset();

		while (items.MoveNext())
		{
			IComponent current  = items.Current as IComponent;
			if (current != null && ((PropertyBrowserService)ServiceManager.PropertyBrowser).OnSelectableListFilter(current))
			{
				if (filteredObjects == null)
				{
					filteredObjects = new ArrayList();
				}
				filteredObjects.Add(current);
			}
		}
		return filteredObjects;
	}

	/// <summary>
	/// The event args carry the component's full type name and the designer host from its Site, or
	/// a null host when the component is unsited.
	/// </summary>
	private bool OnSelectableListFilter(IComponent component)
	{
		if (onFilter != null)
		{
			string name = component.GetType().FullName;
			IDesignerHost host = null;
			System.IServiceProvider provider = component.Site;
			if (provider != null)
			{
				host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}
			SelectableListFilterEventArgs e = new SelectableListFilterEventArgs(host, component, name);
			onFilter(this, e);
			// Display is read after every handler has run, so the value left by the last handler
			// that set it decides.
			if (!e.Display)
			{
				return false;
			}
		}
		return true;            
	}

	private void OnSelectionChanged(ICollection objects)
	{
		if (onSelectionChanged != null)
		{
			onSelectionChanged(objects, null);
		}
	}

	#region IPropertyBrowserService Members
	public bool AllowShowDescription 
	{ 
		get 
		{ 
			return true; 
		} 
		set
		{
			return;
		}
	}

	/// <summary>
	/// Selection is only pushed through the static SelectObjects, so both direct accessors throw.
	/// </summary>
	public object SelectedObject 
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
		get
		{
			return vspb;
		}
	}

	public void ClearSelectedObject()
	{
	}

	/// <summary>
	/// The force flag is not used, and nothing is refreshed once Unload has cleared uiShell.
	/// </summary>
	public void UpdateSelectedObject(bool force)
	{
		if (uiShell != null)
		{
			uiShell.RefreshPropertyBrowser(DISPID_UNKNOWN);
		}
	}

	public void Unload()
	{
		uiShell = null;
	}

	#region event SelectionChanged
	/// <summary>
	/// The delegate is read, combined or reduced, and swapped in with CompareExchange only if the
	/// field still holds what was read; otherwise the loop retries with the newer value.
	/// </summary>
	public event BrowseObjectChangedEventHandler SelectionChanged
	{
		add
		{
			BrowseObjectChangedEventHandler prev, handler = onSelectionChanged;
			do
			{
				prev = handler;
				BrowseObjectChangedEventHandler next = (BrowseObjectChangedEventHandler)Delegate.Combine(prev, value);
				handler = System.Threading.Interlocked.CompareExchange(ref onSelectionChanged, next, prev);
			} while (prev != handler);
		}

		remove
		{
			BrowseObjectChangedEventHandler prev, handler = onSelectionChanged;
			do
			{
				prev = handler;
				BrowseObjectChangedEventHandler next = (BrowseObjectChangedEventHandler)Delegate.Remove(prev, value);
				handler = System.Threading.Interlocked.CompareExchange(ref onSelectionChanged, next, prev);
			} while (prev != handler);
		}
	}
	#endregion

	#region event SelectableListFilter
	public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter
	{
		add
		{
			EventHandler<SelectableListFilterEventArgs> prev, handler = onFilter;
			do
			{
				prev = handler;
				EventHandler<SelectableListFilterEventArgs> next = (EventHandler<SelectableListFilterEventArgs>)Delegate.Combine(prev, value);
				handler = System.Threading.Interlocked.CompareExchange(ref onFilter, next, prev);
			} while (prev != handler);
		}

		remove
		{
			EventHandler<SelectableListFilterEventArgs> prev, handler = onFilter;
			do
			{
				prev = handler;
				EventHandler<SelectableListFilterEventArgs> next = (EventHandler<SelectableListFilterEventArgs>)Delegate.Remove(prev, value);
				handler = System.Threading.Interlocked.CompareExchange(ref onFilter, next, prev);
			} while (prev != handler);
		}
	}
	#endregion
	#endregion
}
