using System;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.OperationControl;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Hierarchy;
using Devart.Shell;

namespace Devart.SytaTor.Security {
  /// <summary>
  /// Base class for sytaTor's pages in Security manager window.
  /// </summary>
  public abstract class SecurityEditorPage : EditorPage {
    /// <summary>
    /// if object has changed, this field is set to <see langword="true"/>
    /// </summary>
    protected bool wasChanged;
    /// <summary>
    /// Minimal page's width.
    /// </summary>
    protected const int MinWidth = 400;

    public SecurityEditorPage() {
    }

    /// <summary>
    /// this method is called to update dialog controls
    /// </summary>
    public virtual void UpdateControls() {
      // Calling this on a page marked Invalid throws. Otherwise it leaves the page Valid, so
      // overrides should refresh their controls before calling the base.
      if (State == PageState.Invalid) {
        throw new InvalidOperationException("Invalid page cannot be updated");
      }
      State = PageState.Valid;
    }

    /// <summary>
    /// this method is called to return a <see cref="IDbObject"/> instance, previously passed to the editor
    /// </summary>
    /// <returns>passed <see cref="IDbObject"/> instance</returns>
    protected override IDbObject GetDbObject() {
      // This cast assumes the page is hosted by a DbSecurityEditor. Any other editor type throws
      // InvalidCastException.
      return ((DbSecurityEditor)Editor).GetDbObject();
    }

    /// <summary>
    /// By default the page has no command target of its own. Pages that handle commands override
    /// this.
    /// </summary>
    internal virtual Devart.Shell.ICommandTarget ActiveCommandTarget
    {
      get { return null; }
    }
    
    /// <summary>
    /// returns a hierarchy object, owned by editor, that controls all page editors.
    /// </summary>
    protected HierarchyBase Hierarchy {
      get { return ((DbSecurityEditor)Editor).Hierarchy; }
    }

    /// <summary>
    ///  if object has changed, this flag is set to true
    /// </summary>
    protected virtual bool WasChanged {
      get { return wasChanged; }
      // Only a change to true raises OnDbObjectChanged. Resetting to false after a save stays
      // silent.
      set {
        wasChanged = value;
        if (wasChanged) {
          OnDbObjectChanged();
        }
      }
    }

    /// <summary>
    /// page's Unload method
    /// </summary>
    public virtual void Unload() {
    }

  }
}
