/*
 * Holds two COM-facing types. VsLogItem is an immutable, sequentially laid-out record of a source
 * GUID, class and method ids, an error level and an error value. VsDebugEngineFactory is a
 * COM-visible IDebugProgramProvider2 carrying a fixed Guid attribute, and each of its methods
 * traces its arguments through VsLogger and reports success without producing data.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Controls;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Sequential layout keeps the fields in declaration order in unmanaged memory; only the
  /// constructor sets them.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  struct VsLogItem
  {
    public VsLogItem(Guid guidSource, int idClass, int idMethod, int errLevel, int errVal)
    {
      guidSource_ = guidSource;
      idClass_ = idClass;
      idMethod_ = idMethod;
      errLevel_ = errLevel;
      errVal_ = errVal;
    }

    public Guid GuidSource
    {
      get { return guidSource_; }
    }

    public int IdClass
    {
      get { return idClass_; }
    }

    public int IdMethod
    {
      get { return idMethod_; }
    }

    public int ErrLevel
    {
      get { return errLevel_; }
    }

    public int ErrVal
    {
      get { return errVal_; }
    }

    private Guid guidSource_;
    private int idClass_;
    private int idMethod_;
    private int errLevel_;
    private int errVal_;
  }

  [Guid("7E131BF8-4CA3-45DA-9098-D80BAEAA72A4"), ComVisible(true)]
  class VsDebugEngineFactory : IDebugProgramProvider2
  {
    #region IDebugProgramProvider2 Members

    /// <summary>
    /// pProcessData is left as passed in; only the arguments are logged.
    /// </summary>
    public int GetProviderProcessData(
      uint Flags, 
      IDebugDefaultPort2 pPort,
      AD_PROCESS_ID ProcessId, 
      CONST_GUID_ARRAY guidEngineFilter, 
      PROVIDER_PROCESS_DATA[] pProcessData
    )
    {
      VsLogger.Trace(Flags, pPort, ProcessId, guidEngineFilter, pProcessData);
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The node is set to null while S_OK is still returned, so callers get success with no program
    /// node.
    /// </summary>
    public int GetProviderProgramNode(
      uint Flags, 
      IDebugDefaultPort2 pPort, 
      AD_PROCESS_ID ProcessId, 
      ref Guid guidEngineFilter, 
      ulong programId, 
      out IDebugProgramNode2 pbstrProgramNode
    )
    {
      VsLogger.Trace(Flags, pPort, ProcessId, guidEngineFilter, programId);
      pbstrProgramNode = null;
      return VSConstants.S_OK;
    }

    public int SetLocale(ushort bstrLocale)
    {
      VsLogger.Trace(bstrLocale);
      return VSConstants.S_OK;
    }

    public int WatchForProviderEvents(
      uint Flags,
      IDebugDefaultPort2 pPort, 
      AD_PROCESS_ID ProcessId, 
      CONST_GUID_ARRAY guidEngineFilter, 
      ref Guid guidLaunchingEngine, 
      IDebugPortNotify2 pCallback
    )
    {
      VsLogger.Trace(Flags, pPort, ProcessId, guidEngineFilter, guidLaunchingEngine, pCallback);
      return 0;
    }

    #endregion
  }

}
