using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using ILocalRegistry = Microsoft.VisualStudio.Shell.Interop.ILocalRegistry;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// A text editor of the given kind on Visual Studio's own core editor: its code window (the
  /// document view, which also answers the find dialog) over a text buffer (the document data),
  /// both made through the host's local registry when first asked for.
  /// </summary>
  public class VsCoreEditorPane : UserControl
  {
    private readonly TextEditorType editorType;
    private IVsCodeWindow docView;
    private IVsTextLines docData;

    public VsCoreEditorPane(TextEditorType editorType)
    {
      this.editorType = editorType;
    }

    public TextEditorType EditorType
    {
      get { return editorType; }
    }

    /// <summary>The core editor's code window; null where no host serves a local registry.</summary>
    public IVsCodeWindow DocView
    {
      get
      {
        if (docView == null && DocData != null)
        {
          docView = CreateInstance<IVsCodeWindow>(typeof(VsCodeWindowClass).GUID);
          if (docView != null)
            docView.SetBuffer(docData);
        }
        return docView;
      }
    }

    /// <summary>The core editor's text buffer; null where no host serves a local registry.</summary>
    public IVsTextLines DocData
    {
      get
      {
        if (docData == null)
          docData = CreateInstance<IVsTextLines>(typeof(VsTextBufferClass).GUID);
        return docData;
      }
    }

    private static T CreateInstance<T>(Guid clsid) where T : class
    {
      ILocalRegistry registry = ServiceProvider.GlobalProvider.GetService(typeof(SLocalRegistry)) as ILocalRegistry;
      if (registry == null)
        return null;
      Guid iid = typeof(T).GUID;
      IntPtr unknown;
      if (ErrorHandler.Failed(registry.CreateInstance(clsid, null, ref iid, (uint)Microsoft.VisualStudio.OLE.Interop.CLSCTX.CLSCTX_INPROC_SERVER, out unknown)) || unknown == IntPtr.Zero)
        return null;
      try
      {
        return Marshal.GetObjectForIUnknown(unknown) as T;
      }
      finally
      {
        Marshal.Release(unknown);
      }
    }
  }
}
