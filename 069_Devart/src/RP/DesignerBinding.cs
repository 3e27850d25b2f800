/*
 * Tracks what is selected in the most recently activated window other than the owner's own window,
 * and turns that selection into a list of designer wrappers and their components. Window
 * activation drives everything. Activating another window stores it and starts an 800 ms polling
 * timer. Activating the owner's window stops the timer and checks once. Each check reduces the
 * selection to an XOR hash. Only when that hash differs from the last one does it rebuild
 * fTargetDesigners, rebuild fTargetComponents from them, and raise SelectedItemChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using Devart.Shell.Core.Extensions;
namespace RP
{

  internal class DesignerBinding
  {
    /// <summary>
    /// Window whose selection is polled. ActiveWindowChanged replaces it on every activation except
    /// that of the owner's window.
    /// </summary>
    private IWindow fActiveWindow;

    private readonly List<dEk> fTargetDesigners = new List<dEk>();
    private readonly List<object> fTargetComponents = new List<object>();
    private UEY fOwner;
    private dEk fActiveDesigner;
    /// <summary>
    /// XOR indicator of the window and selection as of the last detected change. It stays 0 until
    /// the first change.
    /// </summary>
    private int fSelectionIndicator;
    private Timer fTimer;

    public DesignerBinding(UEY owner)
    {
      fOwner = owner;

      ServiceManager.Windows.WindowActivated += ActiveWindowChanged;
      fActiveWindow = ServiceManager.Windows.ActiveWindow;

      // The timer starts disabled. Only activation of a window other than the owner's starts it,
      // and a check stops it once there is nothing to follow.
      fTimer = new Timer();
      fTimer.Interval = 800;
      fTimer.Tick += new EventHandler(TimerTick);
      fTimer.Enabled = false;
    }

    public event EventHandler SelectedItemChanged;

    public List<object> TargetComponents_GetValue()
    {
      return fTargetComponents;
    }

    public List<dEk> TargetDesigners_GetValue()
    {
      return fTargetDesigners;
    }

    public dEk ActiveDesigner
    {
      get
      {
        return fActiveDesigner;
      }
      private set
      {
        fActiveDesigner = value;
      }
    }

    private void CheckPropertySelection()
    {
      if (ServiceManager.IsUnloading)
        return;

      // Polling stops while the owner's window is hidden. The next activation of another window
      // restarts it.
      if (!((IWindow)fOwner.Window).Visible)
      {
        fTimer.Stop();
        return;
      }

      var itemSource = fActiveWindow as IPropertyBrowserItemsSource;
      if (itemSource == null)
      {
        fTimer.Stop();
        return;
      }

      var (adapter, selectedObjects) = GetObjectsToInspect(itemSource.SelectedObjects);
      int selectionIndicator = GetSelectionIndicator(fActiveWindow, selectedObjects);
      if (fSelectionIndicator != selectionIndicator)
      {
        // Designers are rebuilt before components because RefreshTargetComponents reads
        // fTargetDesigners.
        ReevaluateActiveDesigner(adapter, selectedObjects);
        RefreshTargetComponents();
        fSelectionIndicator = selectionIndicator;
        SelectedItemChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    private void ReevaluateActiveDesigner(IPropertyBrowserItemAdapter adapter, object selectedObjects)
    {
      fTargetDesigners.Clear();
      ActiveDesigner = null;

      if (selectedObjects != null)
      {
        IComponent component = GetParentComponent(selectedObjects);
        ActiveDesigner = component == null ? GetActiveDesignerFromObjectList(adapter, selectedObjects) : GetActiveDesignerFromComponents(adapter, component);
      }
    }

    /// <summary>
    /// A one-element collection is unwrapped. The object counts as a component only if it is sited
    /// in a container holding at least one component.
    /// </summary>
    private IComponent GetParentComponent(object selectedObjects)
    {
      object selectedObject = selectedObjects;
      if (selectedObjects is IEnumerable selectedObjectsCollection && selectedObjectsCollection.Count() == 1)
        selectedObject = selectedObjectsCollection.First();

      if (selectedObject is IComponent selectedComponent && selectedComponent.Site != null && selectedComponent.Site.Container.Components.Count > 0)
        return selectedComponent;

      return null;
    }

    /// <summary>
    /// Wraps every component of the selected component's container and keeps those that RYA
    /// accepts. The returned designer is the selected component's wrapper even if AddDesigner
    /// dropped it.
    /// </summary>
    private dEk GetActiveDesignerFromComponents(IPropertyBrowserItemAdapter adapter, IComponent selectedComponent)
    {
      dEk activeDesigner = null;
      foreach (IComponent component in selectedComponent.Site.Container.Components)
      {
        var designer = new dEk(adapter, component);
        if (component == selectedComponent)
          activeDesigner = designer;

        AddDesigner(designer);
      }
      return activeDesigner;
    }

    /// <summary>
    /// There is an active designer only when exactly one wrapper was kept. For example, three
    /// objects with two accepted give null.
    /// </summary>
    private dEk GetActiveDesignerFromObjectList(IPropertyBrowserItemAdapter adapter, object obj)
    {
      IEnumerable collection = obj as IEnumerable;
      if (collection != null)
      {
        foreach (object o in collection)
          AddDesigner(new dEk(adapter, o));
      }
      else
      {
        AddDesigner(new dEk(adapter, obj));
      }
      return TargetDesigners_GetValue().Count == 1 ? TargetDesigners_GetValue()[0] : null;
    }

    private void AddDesigner(dEk designer)
    {
      if (designer.RYA())
        TargetDesigners_GetValue().Add(designer);
    }

    /// <summary>
    /// Activating the owner's window leaves fActiveWindow on the previously active window, so the
    /// immediate check still inspects that window's selection.
    /// </summary>
    private void ActiveWindowChanged(IWindow window)
    {
      if (window == fOwner.Window)
      {
        fTimer.Stop();
        CheckPropertySelection();
        return;
      }

      fActiveWindow = window;
      fTimer.Start();
    }

    private (IPropertyBrowserItemAdapter adapter, object selectedObjects) GetObjectsToInspect(object selectedObjects)
    {
      var adapter = selectedObjects as IPropertyBrowserItemAdapter;
      if (adapter != null)
      {
        return (adapter, adapter.SelectedObjects);
      }
      else
      {
        return (null, selectedObjects);
      }
    }

    private void RefreshTargetComponents()
    {
      TargetComponents_GetValue().Clear();
      foreach (dEk d in TargetDesigners_GetValue())
        TargetComponents_GetValue().Add(d.fYt());
    }

    /// <summary>
    /// XOR makes the result independent of selection order. For example, window hash 5 with objects
    /// hashing 3 and 6 gives 5^3=6, then 6^6=0.
    /// </summary>
    private int GetSelectionIndicator(IWindow activeWindow, object selectedObjects)
    {
      int result = activeWindow.GetHashCode();
      if (selectedObjects is IEnumerable collection)
      {
        foreach (object o in collection)
          result = result ^ o.GetHashCode();
      }
      else if (selectedObjects != null)
      {
        result = result ^ selectedObjects.GetHashCode();
      }

      return result;
    }

    private void TimerTick(object sender, EventArgs e)
    {
      CheckPropertySelection();
    }
  }

}
