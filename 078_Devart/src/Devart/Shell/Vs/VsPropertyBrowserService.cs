using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using MVsConstants = Microsoft.VisualStudio.Shell.Interop.Constants;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using Microsoft.VisualStudio.OLE.Interop;
using System.Runtime.InteropServices;
using Devart.Shell.Utils;
using IServiceProvider = System.IServiceProvider;

namespace Devart.Shell.Vs
{
	// Summary:
	//   VS-specific implementation of IPropertyBrowser.
	internal sealed class VsPropertyBrowserService : IPropertyBrowserService, IService
	{
    private VsToolWindow propertyWindow;
    private IVsUIShell uishell;

    // Summary:
    //    A delegate handler to SelectionChanged event
    //    that is used when client wants to be notified
    //    when property browser selection changes.
    public event BrowseObjectChangedEventHandler SelectionChanged;

    public event EventHandler<SelectableListFilterEventArgs> SelectableListFilter;
    
    /// <summary>
    ///  Creates new instance of VsPropertyBrowserService
    ///  and gets VS dependent members.
    /// </summary>
    /// <param name="serviceProvider">Reference to IServiceProvider of the top-level application.</param>
    public VsPropertyBrowserService(IVsServiceProvider serviceProvider)
    {
      propertyWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.PropertyBrowser) as VsToolWindow;
      uishell = ((IServiceProvider)serviceProvider).GetService(typeof(SVsUIShell)) as IVsUIShell;
    }

    /// <summary>
    /// Pushes the given objects into the ITrackSelection of a window frame so the property window
    /// shows them; a null frame or a frame without a service provider makes this a no-op.
    /// </summary>
    public static void UpdateSelectionContainer(IVsWindowFrame windowFrame, ICollection selectedObjects)
    {
      if (windowFrame == null)
      {
        return;
      }

      // do not affect property window
      Guid guid;
      // The property window itself is skipped, since feeding it its own selection would change
      // what it displays.
      windowFrame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_GuidPersistenceSlot, out guid);
      if (guid == ToolWindows.PropertyBrowser)
      {
        return;
      }

      // The IVsWindowFrame implementing objects have a GetProperty method that can get either
      // the IServiceProvider for VS Package objects that host the ITrackSelection service
      // or in the case of document windows, the ITrackSelection service itself.
      object pvar = null;
      windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_SPFrame, out pvar);
      System.IServiceProvider sp = null;
      if (pvar is Microsoft.VisualStudio.OLE.Interop.IServiceProvider)
      {
        // Only the OLE IServiceProvider form is wrapped; a frame that returns ITrackSelection
        // directly falls through to the return below.
        sp = new ServiceProvider(pvar as
          Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
      }

      // If we didn't get an IServiceProvider,
      // then we might have gotten an ITrackSelection object
      // because we are connected to a document window.
      if (sp == null)
      {
        return;
      }      

      // get track selection service
      ITrackSelection ts = null;
      try
      {
        // A failed lookup is logged with the frame caption and then treated like a missing
        // service.
        ts = (ITrackSelection)sp.GetService(typeof(ITrackSelection));
      }
      catch (Exception e)
      {
        windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out pvar);
        Tracer.WriteLine(String.Format("Failed to retrieve TrackSelection for \"{0}\": {1}", pvar, e.Message));
      }

      // notify result
      if (ts == null)
      {
        return;
      }

      // The container is passed to OnSelectChange here and not kept afterwards.
      SelectionContainer sc = new SelectionContainer(false, false);
      
      //set up SelectedObjects property
      sc.SelectedObjects = selectedObjects;

      //set up SelectableObjects property
      sc.SelectableObjects = GetSelectableObjects(selectedObjects);

      // call TrackSelection.OnSelectChange
      ts.OnSelectChange(sc);

      // notify subscribers
      ((VsPropertyBrowserService)ServiceManager.PropertyBrowser).OnSelectionChanged(selectedObjects);
    }

    /// <summary>
    /// Returns the components that pass the filter; the result is null, not empty, when the input
    /// is null or nothing passes.
    /// </summary>
    private static ICollection GetSelectableObjects(ICollection selectedObjects)
    {
      ArrayList result = null;
      if (selectedObjects == null)
      {
        return null;
      }

      IEnumerator enumerator = selectedObjects.GetEnumerator();
      enumerator.Reset();
      while (enumerator.MoveNext())
      {
        // Items that are not IComponent never go into the selectable list.
        IComponent component = enumerator.Current as IComponent;
        if (component != null &&
          ((VsPropertyBrowserService)ServiceManager.PropertyBrowser).OnSelectableListFilter(component))
        {
          if (result == null)
            result = new ArrayList();
          result.Add(component);
        }
      }

      return result;
    }

    /// <summary>
    /// With no subscribers every component is shown; a handler hides one by setting Display to
    /// false, and the designer host passed to it is null when the component has no site.
    /// </summary>
    private bool OnSelectableListFilter(IComponent component)
    {
      if (SelectableListFilter != null)
      {
        string componentType = component.GetType().FullName;

        IDesignerHost dsgHost = null;
        IServiceProvider sp = component.Site;
        if (sp != null)
        {
          dsgHost = sp.GetService(typeof(IDesignerHost)) as IDesignerHost;
        }

        SelectableListFilterEventArgs e = new SelectableListFilterEventArgs(dsgHost, component, componentType);
        SelectableListFilter(this, e);
        if (!e.Display)
        {
          return false;
        }
      }
      return true;
    }
    
    // Summary:
    //   Calls PropertyBrowserService's new SelectionChanged implementation.
    private void OnSelectionChanged(ICollection newSelection)
    {
      if (this.SelectionChanged != null)
      {
        // The new selection goes in the sender slot and the event args are null.
        this.SelectionChanged(newSelection, null);
      }
    }

    #region IPropertyBrowserService Members

    public bool AllowShowDescription
    {
      get { return true; }
      // The setter is ignored; descriptions are always shown.
      set { }
    }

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
        return propertyWindow;
      }
    }

    public void ClearSelectedObject()
    {
    }

    public void UpdateSelectedObject(bool force)
    {
      if (uishell != null)
      {
        // -1 asks for a refresh of all properties rather than a single one.
        uishell.RefreshPropertyBrowser(-1);
      }
    }

    #endregion

    public void Unload()
    {
      uishell = null;
    }
  }
}
