/*
 * Keeps a virtual project in the open solution that holds documents outside the solution. The
 * constructor registers for solution events and calls EnsureSolutionExists(false), which adds
 * nothing while no solution is open. Later, OnAfterOpenSolution and OnAfterOpenProject call it
 * with creation allowed, so the project is re-added when a solution appears. IsDocumentInProject
 * claims matching documents and creates their items on demand. Dispose unsubscribes from solution
 * events before disposing the base.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Project for "external" source files that doesn't belong to solution
  /// </summary>
  [Guid("DDDBB320-9CF9-4035-AE22-26FE5F9E4E6E")]
  public class VsInvisibleProject : VsProject, IVsSolutionEvents, IDisposable
  {
    private IVsServiceProvider fServiceProvider;
    private IVsSolution fSolution;
    /// <summary>
    /// Cookie returned by AdviseSolutionEvents. Dispose needs it to unsubscribe and then clears it
    /// to 0.
    /// </summary>
    private uint fSolutionEventsCookie;

    [DllImport("ole32.dll")]
    public static extern int CoCreateGuid([In, Out] ref Guid pGuid);

    /// <summary>
    /// Creates a new VsInvisibleProject.
    /// </summary>
    public VsInvisibleProject(IVsServiceProvider serviceProvider)
      : this(serviceProvider, "Devart Files", null)
    {
    }

    /// <summary>
    /// Creates a new VsInvisibleProject.
    /// </summary>
    public VsInvisibleProject(IVsServiceProvider serviceProvider, string name, VsHierarchyNode.IconDesc icon)
      : base(serviceProvider, null, String.Empty, false)
    {
      // The project's moniker is the user's temporary folder rather than a project file path.
      Moniker = System.IO.Path.GetTempPath();
      fServiceProvider = serviceProvider;
      Name = name;
      Expandable = true;
      Icon = icon;

      fSolution = fServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
      // Subscribes this instance to solution events; the cookie is stored for Dispose.
      fSolution.AdviseSolutionEvents(this, out fSolutionEventsCookie);

      EnsureSolutionExists(false);
    }

    /// <summary>
    /// Ensures we have a solution which is required for projects to operate
    /// </summary>
    public bool EnsureSolutionExists(bool fCreateSolution)
    {
      // Returns false when the solution service could not be obtained.
      if (fSolution == null)
        return false;

      object isSolutionFullyOpenValue;
      bool fAddProject = true;
      // Returns false if the open-state query fails or does not return a bool.
      if (!(fSolution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen,
              out isSolutionFullyOpenValue) == VSConstants.S_OK &&
            isSolutionFullyOpenValue is bool))
        return false;

      if (!(bool)isSolutionFullyOpenValue)
      {
        // When no solution is open and creation is not requested, this reports success without
        // adding the project.
        if (!fCreateSolution)
          return true;

        IVsExternalFilesManager svExternalFilesManager = fServiceProvider.GetService(typeof(SVsExternalFilesManager).GUID)
          as IVsExternalFilesManager;

        IVsProject extFiles;
        // When creation is requested, the method continues only if the external files project can
        // be obtained; otherwise it fails.
        if (svExternalFilesManager.GetExternalFilesProject(out extFiles) < 0 || extFiles == null)
          return false;
      }

      // Enumerates every virtual project whose type GUID equals this class's GUID.
      Guid q = ProjectType;
      IEnumHierarchies ppenum;
      if (!(fSolution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_ALLVIRTUAL, ref q, out ppenum)
              == VSConstants.S_OK && ppenum != null))
        return false;

      if (ppenum.Reset() != VSConstants.S_OK)
        return false;

      // Fetches entries one at a time and skips other instances. It stops on a non-zero return, on
      // an empty fetch, or when this instance is found. For example, if the enumeration yields
      // another project and then this one, the second pass clears fAddProject.
      for (;;)
      {
        uint nFetched = 0;
        IVsHierarchy[] infos = new IVsHierarchy[1];
        if (ppenum.Next(1, infos, out nFetched) != 0)
          break;

        if (nFetched != 0)
        {
          if (!(infos[0] is VsInvisibleProject && (infos[0] as VsInvisibleProject) == this))
            continue;
          fAddProject = false;
        }
        break;
      };

      if (fAddProject)
      {
        // Each add assigns a fresh GUID to the inherited projectGuid before registering the
        // project.
        CoCreateGuid(ref projectGuid);
        if (fSolution.AddVirtualProjectEx(this, 0x7e, ref projectGuid) != VSConstants.S_OK)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Checks if an item is in the project
    /// </summary>
    public override int IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid)
    {
      // Initialize output params
      pitemid = VSConstants.VSITEMID_NIL;
      // The caller must pass an array with at least one element, because it is written before the
      // argument check.
      pdwPriority[0] = VSDOCUMENTPRIORITY.DP_Unsupported;
      pfFound = 0;

      if (string.IsNullOrEmpty(pszMkDocument))
        return VSConstants.E_INVALIDARG;

      // The moniker is passed through RestoreGlobalString before lookup, so items are keyed by the
      // restored string.
      pszMkDocument = DebuggerServiceWrapper.RestoreGlobalString(pszMkDocument);

      VsInvProjItem item = GetItem(pszMkDocument) as VsInvProjItem;
      // Unknown monikers get a new item, except those that ServiceManager.Documents treats as file
      // documents. Those are reported as not found.
      if (item == null && !ServiceManager.Documents.IsFileDocument(pszMkDocument))
      {
        item = new VsInvProjItem(pszMkDocument);
        AddItem(item);
      }

      if (item != null)
      {
        // Return the item found
        pfFound = 1;
        // The priority is a raw numeric value cast to the enumeration.
        pdwPriority[0] = (VSDOCUMENTPRIORITY)10;
        pitemid = item.ItemId;
        return VSConstants.S_OK;
      }

      // A document that is not found still returns S_OK with pfFound 0 and a nil item id.
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The Project Type Guid
    /// </summary>
    public override Guid ProjectType
    {
      // The GUID comes from the runtime type's Guid attribute, so a subclass with its own
      // attribute forms a separate type in the enumeration above.
      get { return GetType().GUID; }
    }

    public override ImageList ImageList
    {
      get { return ServiceManager.Images.ImageList; }
    }

    /// <summary>
    /// Create a project configuration provider. IVsCfgProvider interface
    /// depends on IVsGetCfgProvider for some operations.
    /// </summary>
    public override VsProjCfgProvider CreateCfgProvider()
    {
      // No configuration provider is supplied for this project.
      return null;
    }

    /// <summary>
    /// Updates/Retrieves the value of a project property.
    /// </summary>
    /// <param name="propId">Id of the property.</param>
    /// <param name="pvar">Property value.</param>
    public override bool GetProperty(VsHIProperty propId, out object pvar)
    {
      // The Caption property is reported as unavailable, with a null value, instead of using the
      // base value.
      if (propId == VsHIProperty.Caption)
      {
        pvar = null;
        return false;
      }

      return base.GetProperty(propId, out pvar);
    }

    public virtual uint AddItem(string moniker)
    {
      // Returns 0 without adding anything.
      return 0;
    }

    internal void RemoveItemById(uint itemid)
    {
      // Unknown ids are ignored.
      VsHierarchyNode node = GetItem(itemid);
      if (node != null)
        RemoveItem(node, false);
    }

    #region IVsSolutionEvents Members

    int IVsSolutionEvents.OnAfterCloseSolution(object pUnkReserved)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
    {
      // Allows creation so the project is re-added after a project opens.
      EnsureSolutionExists(true);
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
    {
      EnsureSolutionExists(true);
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnBeforeCloseSolution(object pUnkReserved)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
    {
      return VSConstants.S_OK;
    }

    int IVsSolutionEvents.OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
    {
      return VSConstants.S_OK;
    }
    #endregion
    public void Dispose()
    {
      // The check makes a repeated Dispose skip the unsubscribe, since fSolution is null after the
      // first call.
      if (fSolution != null)
      {
        fSolution.UnadviseSolutionEvents(fSolutionEventsCookie);
        fSolutionEventsCookie = 0;
        fSolution = null;
      }
      base.Dispose();
    }
  }
}
