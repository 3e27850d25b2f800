/*
 * Exposes a debugger IDocumentContext as an IDebugDocument2 whose only real answer is its name,
 * taken from the context's Document string.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
  public class VsDebugDocument : IDebugDocument2
  {
    Devart.Shell.Debugger.IDocumentContext m_context;

    public VsDebugDocument(Devart.Shell.Debugger.IDocumentContext context)
    {
      m_context = context;
    }

    #region IDebugDocument2 Members

    /// <summary>
    /// No class id is provided; the method gives Guid.Empty with E_NOTIMPL.
    /// </summary>
    public int GetDocumentClassId(out Guid pclsid)
    {
      TraceLog.TraceEnter();

      pclsid = Guid.Empty;
      return VsDebugConstants.E_NOTIMPL;
    }

    /// <summary>
    /// gnType is only traced. Every kind of name returns the same Document string, passed through
    /// DebuggerServiceWrapper.StoreGlobalString.
    /// </summary>
    public int GetName(uint gnType, out string pbstrFileName)
    {
      TraceLog.TraceEnter(gnType);

      pbstrFileName = DebuggerServiceWrapper.StoreGlobalString(m_context.Document);

      TraceLog.TraceExit(pbstrFileName);
      return VsDebugConstants.S_OK;
    }
    #endregion
  }
}
