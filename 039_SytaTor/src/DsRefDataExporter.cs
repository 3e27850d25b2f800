/*
 * Builds a DSRef node tree inside one COM object and serializes it into a WinForms IDataObject
 * under the "CF_DSREF" format. The single shared instance from GetInstance owns that COM object.
 * AddTableNode and AddViewNode each clear the tree through CreateTableNodeForTable, add one
 * connection node under the root and one object node under that, then call SetDataObject.
 * SetDataObject saves the whole tree with OleSaveToStream into an HGLOBAL and copies its bytes
 * into a MemoryStream. The static helpers are separate checks: whether the current document
 * frame's editor type is DataExplorerFrameGuid, and whether a provider's registry key exists.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.SytaTor.DbObjects;
using Devart.Shell.Utils;
using Microsoft.VisualStudio;

/// <summary>
/// Обеспечивает drag-and-drop с DatabaseExplorer на поверхность дизайнеров
/// </summary>
internal class DsRefDataExporter : IDisposable
{
  /// <summary>
  /// One COM object used both as IDSRefProvider for building nodes and as IPersistStream for
  /// saving; it is null after Dispose, and also null when CoCreateInstance failed.
  /// </summary>
  private object _adoNetDSRefWrapper;

  [DllImport("kernel32.dll")]
  public static extern IntPtr GlobalAlloc(uint uFlags, int dwBytes);

  [DllImport("kernel32.dll")]
  public static extern IntPtr GlobalFree(IntPtr hglb);

  [DllImport("kernel32.dll")]
  public static extern IntPtr GlobalLock(IntPtr hglb);

  [DllImport("kernel32.dll")]
  public static extern int GlobalUnlock(IntPtr hglb);

  [DllImport("kernel32.dll")]
  public static extern int GlobalSize(IntPtr hglb);

  [DllImport("ole32.dll", PreserveSig=false)]
  public static extern Microsoft.VisualStudio.OLE.Interop.IStream CreateStreamOnHGlobal(
    IntPtr hGlobal,          // Memory handle for the object
    [MarshalAs(UnmanagedType.Bool)] bool fDeleteOnRelease // Release memory when releasing the stream    
    );

  [DllImport("ole32.dll", PreserveSig=false)]
  public static extern void OleSaveToStream(
    Microsoft.VisualStudio.OLE.Interop.IPersistStream pPStm,
    Microsoft.VisualStudio.OLE.Interop.IStream pStm
    );

  [DllImport("ole32.dll")]
  public static extern int CoCreateInstance(
    IntPtr rclsid,
    IntPtr pUnkOuter,
    int dwClsContext,
    IntPtr riid,
    IntPtr[] ppv
    );

  private DsRefDataExporter()
  {
    // Only IUnknown is requested here; the interfaces used later come from casting this object.
    _adoNetDSRefWrapper = CreateComObject(ClassIdGuid, IUnknownGuid);
  }

  /// <summary>
  /// Creates the shared exporter on the first call and returns that same object afterwards; the
  /// null check is not locked.
  /// </summary>
  public static DsRefDataExporter GetInstance()
  {
     if (_instance == null)
       _instance = new DsRefDataExporter();

     return _instance;
  }

  /// <summary>
  /// Replaces any earlier tree, so the data object describes exactly this one table, and creates
  /// dataObject when it is null; the return value is S_OK whenever no exception escapes.
  /// </summary>
  public int AddTableNode(ref IDataObject dataObject, Guid ProviderId, string sConection, string tableName, string ownerName)
  {
    IDSRefProvider pDSRef = _adoNetDSRefWrapper as IDSRefProvider;
    IntPtr childNode =  pDSRef.CreateFirstChildNode(CreateTableNodeForTable(ProviderId, sConection));
    pDSRef.SetName(childNode, tableName);
    pDSRef.SetOwner(childNode, ownerName);
    pDSRef.SetType(childNode, __DSREFTYPE.DSREFTYPE_TABLE);
    pDSRef.SetExtendedType(childNode, ref EXT_TYPE_DBTABLE);

    SetDataObject(ref dataObject);

    return VSConstants.S_OK;
  }

  /// <summary>
  /// Same sequence as AddTableNode; only the node type differs, and the parent node is still built
  /// by CreateTableNodeForTable.
  /// </summary>
  public int AddViewNode(ref IDataObject dataObject, Guid ProviderId, string sConection, string viewName, string ownerName)
  {
    IDSRefProvider pDSRef = _adoNetDSRefWrapper as IDSRefProvider;
    IntPtr childNode = pDSRef.CreateFirstChildNode(CreateTableNodeForTable(ProviderId, sConection));
    pDSRef.SetName(childNode, viewName);
    pDSRef.SetOwner(childNode, ownerName);
    pDSRef.SetType(childNode, __DSREFTYPE.DSREFTYPE_VIEW);
    pDSRef.SetExtendedType(childNode, ref EXT_TYPE_DBTABLE);

    SetDataObject(ref dataObject);

    return VSConstants.S_OK;
  }

  private IntPtr CreateTableNodeForTable(Guid ProviderId, String Conection)
  {       
    IDSRefProvider pDSRef = _adoNetDSRefWrapper as IDSRefProvider;
    // Clear drops the tree left by the previous call, so each export carries exactly one
    // connection node and one object node.
    pDSRef.Clear();
    IntPtr tableNode = pDSRef.CreateFirstChildNode(RootNodeHandle);
    // The connection node stores the provider id as a string under PropertyKeyGuid and the integer
    // 1 under ValuePropertyGuid; its name is the connection string.
    pDSRef.SetProperty(tableNode, ref PropertyKeyGuid, ProviderId.ToString());
    pDSRef.SetProperty(tableNode, ref ValuePropertyGuid, (object)1);
    pDSRef.SetType(tableNode, (__DSREFTYPE)0x4810 );
    pDSRef.SetExtendedType(tableNode, ref EXT_TYPE_DBTABLE);
    pDSRef.SetName(tableNode, Conection);

    return tableNode;
  }

  /// <summary>
  /// Создает DataObject
  /// </summary>
  /// <param name="dataObject">Результирующий DataObject</param>
  private void SetDataObject(ref IDataObject dataObject)
  {
    // A zero-byte movable block (GMEM_MOVEABLE); the HGLOBAL stream grows it as OleSaveToStream
    // writes, and with fDeleteOnRelease false the block stays with this method.
    IntPtr memoryBlock = DsRefDataExporter.GlobalAlloc((uint)0x0002, 0);
    try
    {
      Microsoft.VisualStudio.OLE.Interop.IStream objectStream = CreateStreamOnHGlobal(memoryBlock, false);
      OleSaveToStream((Microsoft.VisualStudio.OLE.Interop.IPersistStream)_adoNetDSRefWrapper, objectStream);
      Stream managedStream = null;
      Byte[] managedBuf = new Byte[GlobalSize(memoryBlock)];
      // The serialized bytes are copied out while the block is locked, so the data object holds
      // only a managed array.
      IntPtr thunkForLockedHandle = GlobalLock(memoryBlock);
      Marshal.Copy(thunkForLockedHandle, managedBuf, 0, managedBuf.Length);
      GlobalUnlock(thunkForLockedHandle);
      managedStream = new MemoryStream(managedBuf, 0, managedBuf.Length, false, true);
      // A null dataObject gets a new DataObject; an existing one has CF_DSREF set, keeping its
      // other formats.
      if (dataObject == null)
        dataObject = new DataObject("CF_DSREF", managedStream);
      else
        dataObject.SetData("CF_DSREF", managedStream);
    }
    catch 
    {
      // The block is freed only when a step above throws, and the exception is swallowed.
      DsRefDataExporter.GlobalFree(memoryBlock);
    }
  }


  public void Dispose()
  {
    _adoNetDSRefWrapper = null;      
  }

  /// <summary>
  /// True only when the selection monitor's current document frame is an IVsWindowFrame whose
  /// editor type equals DataExplorerFrameGuid; a null provider, a missing service or no frame all
  /// give false.
  /// </summary>
  public static bool IsDataExplorerFrameActive(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
  {
    if (serviceProvider == null)
      return false;

    Microsoft.VisualStudio.Shell.ServiceProvider psp = new Microsoft.VisualStudio.Shell.ServiceProvider(serviceProvider);
    Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection selectionSvc = (Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection)psp.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection));
    if (selectionSvc == null)
      return false;

    Object varEnabled = null;
    selectionSvc.GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_DocumentFrame, out varEnabled);

    if (varEnabled == null || !(varEnabled is Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame))
      return false;

    // The HRESULT of GetGuidProperty is not checked; if the call fails, the Guid stays Empty and
    // the comparison yields false.
    Guid guidEditurFactory = Guid.Empty;
    ((Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame)varEnabled).GetGuidProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_guidEditorType, out guidEditurFactory);
    return (guidEditurFactory == DataExplorerFrameGuid);
  }

  /// <summary>
  /// Создает CoClass заданного типа
  /// </summary>
  /// <param name="clsid">ClassID CoClass</param>
  /// <param name="iid">IInterfaceID интерфейса</param>
  /// <returns>Объект с заданным clsid и интерфейсом iid.</returns>
  public static Object CreateComObject(Guid clsid, Guid iid)
  {
    const int CLSCTX_INPROC_SERVER = 1;

    // An empty iid falls back to the same IID held in IUnknownGuid.
    if (iid == Guid.Empty)
      iid = new Guid("00000000-0000-0000-C000-000000000046");

    IntPtr[] ppvObject = new IntPtr[1];
    ppvObject[0] = IntPtr.Zero;
    IntPtr ClassID = IntPtr.Zero;
    IntPtr InterfaceID = IntPtr.Zero;

    ClassID = Marshal.AllocHGlobal(16);
    InterfaceID = Marshal.AllocHGlobal(16);
    Marshal.StructureToPtr(clsid, ClassID, true);
    Marshal.StructureToPtr(iid, InterfaceID, true);

    int hr = CoCreateInstance(ClassID, IntPtr.Zero, CLSCTX_INPROC_SERVER, InterfaceID, ppvObject);
    Marshal.FreeHGlobal(ClassID);
    Marshal.FreeHGlobal(InterfaceID);

    // A failing HRESULT gives null rather than an exception, so callers must expect null.
    if (hr < 0)
      return null;

    object oRetVal = Marshal.GetObjectForIUnknown(ppvObject[0]);
    return oRetVal;
  }

  /// <summary>
  /// Reads shell property -9002 as a registry root string and returns true only if
  /// HKLM\&lt;root&gt;\DataProviders\{providerId} can be opened.
  /// </summary>
  public static bool IsDataProviderInstalled(Guid providerId, Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)        
  {
    if (serviceProvider == null)
      return false;

    Microsoft.VisualStudio.Shell.ServiceProvider psp = new Microsoft.VisualStudio.Shell.ServiceProvider(serviceProvider);

    Microsoft.VisualStudio.Shell.Interop.IVsShell shell = psp.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShell)) as Microsoft.VisualStudio.Shell.Interop.IVsShell;
    if (shell == null)
      return false;

    object objResult = null;
    int hr = shell.GetProperty(-9002, out objResult);
    if ((hr != VSConstants.S_OK) || !(objResult is string))
      return false;

    try
    {
      // ToString("B") gives the braced form, for example "{6bfde15e-...}", and Path.Combine joins
      // it to the root with a backslash.
      String sInstallRegPath = Path.Combine((String)objResult, "DataProviders\\" + providerId.ToString("B"));
      Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sInstallRegPath, false);
      if (key != null)
      {
        key.Close();
        return true;
      }
    }
    catch (Exception ex)
    {
      Tracer.WriteException(ex);
      return false;
    }
    return false;
  }

  /// <summary>
  /// PropertyKeyGuid, ValuePropertyGuid and EXT_TYPE_DBTABLE must be variables rather than
  /// constants, because the COM calls take them by ref.
  /// </summary>
  public static Guid DataExplorerFrameGuid = new Guid("07AC752B-D2B0-4dcd-AD9C-237BF561A30A");
  public static Guid ProviderPackageGuid = new Guid("e0d7b2ab-9988-4444-80b5-4a0900582d87");
  public static Guid IUnknownGuid = new Guid("00000000-0000-0000-c000-000000000046");
  public static Guid ProviderTypeGuid = new Guid("4614107F-217D-4bbf-9DFE-B9E165C65572");
  public static Guid ClassIdGuid = new Guid("E09EE6AC-FEF0-41ae-9F77-3C394DA49849");
  public static Guid PropertyKeyGuid = new Guid("B30985D6-6BBB-45f2-9AB8-371664F03270");
  public static Guid ValuePropertyGuid = new Guid("39A5A7E7-513F-44a4-B79D-7652CD8962D9");
  public static IntPtr ZeroHandle = IntPtr.Zero;
  /// <summary>
  /// Passed as the parent when the connection node is created, so that node hangs directly under
  /// the root.
  /// </summary>
  public static IntPtr RootNodeHandle = IntPtr.Zero;
  private static Guid EXT_TYPE_DBTABLE = Guid.Empty;

  private static DsRefDataExporter _instance = null;
}
