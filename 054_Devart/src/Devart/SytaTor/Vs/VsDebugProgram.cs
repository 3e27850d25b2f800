/*
 * Presents the launched program to Visual Studio as one object that serves as program, program
 * node and the program's only thread. The engine assigns debugEngine in Attach and debugProgram
 * when the program launches; the proxy comes from the constructor. Continue, Step and Execute turn
 * VS requests into a StepKind, pass it to the launched program, then tell its engine to leave the
 * synchronize point. Terminate either asks the launched program to stop or, if there is none,
 * calls the engine's termination handler directly, and Dispose releases all three references. Many
 * interface members just return E_NOTIMPL.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Threading;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.Vs
{
  public class VsDebugProgram : IDebugProgram2, IDebugProgramNode2, IDebugProgramNodeAttach2, IDebugThread2
  {
    public VsDebugProgram(Debugging.VsDebugProgramProxy proxy)
    {
      Out("VsDebugProgram");
      _debugProgram = proxy;
    }

    public static void Out(string str)
    {
    }

    public VsDebugEngine DebugEngine
    {
      set { debugEngine = value; }
    }

    public IDebugProgram DebugProgram
    {
      set { debugProgram = value; }
    }

    #region IDebugProgram2 Members

    /// <summary>
    /// VS attaches through VsDebugEngine.Attach and not through this member.
    /// </summary>
    int IDebugProgram2.Attach(IDebugEventCallback2 pCallback)
    {
      Out("IDebugProgram2.Attach");
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.CanDetach()
    {
      Out("IDebugProgram2.CanDetach");
      return VSConstants.S_FALSE;
    }

    int IDebugProgram2.CauseBreak()
    {
      Out("IDebugProgram2.CauseBreak");
      try
      {
        // A null debugProgram throws here and is reported as the unspecified-error code by the
        // catch below.
        debugProgram.CauseBreak();
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        return -2147467259;
      }
      return VSConstants.S_OK;
    }

    int IDebugProgram2.Execute()
    {
      Out("IDebugProgram2.Execute");
      // Execute always resumes with OverCall; it ignores the provider's preferred step mode.
      if (debugProgram == null)
      {
        return VSConstants.E_UNEXPECTED;
      }
      // The step kind has to be set on the program before its engine leaves the synchronize point;
      // Continue and Step keep the same order.
      debugProgram.Continue(StepKind.OverCall);
      debugProgram.DebugEngine.ContinueFromSynchronizePoint();
      return VSConstants.S_OK;
    }

    int IDebugProgram2.Continue(IDebugThread2 pThread)
    {
      Out("IDebugProgram2.Continue");
      if (debugProgram == null)
      {
        return VSConstants.E_UNEXPECTED;
      }
      try
      {
        // The preferred mode is read and then reset to OverCall, so it applies to one resume only.
        // For example, with Into preferred, this call steps into and the next Continue steps over.
        StepKind step = ((VsDebugProvider)ServiceManager.Debugger).PreferedStepMode;
        ((VsDebugProvider)ServiceManager.Debugger).PreferedStepMode = StepKind.OverCall;
        debugProgram.Continue(step);
        debugProgram.DebugEngine.ContinueFromSynchronizePoint();
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        return -2147467259;
      }
      return VSConstants.S_OK;
    }

    int IDebugProgram2.Step(IDebugThread2 pThread, uint sk, uint Step)
    {
      Out("IDebugProgram2.Step");
      StepKind step;
      // Only the kind in sk is mapped: STEP_INTO, STEP_OUT and STEP_OVER become Into, Out and
      // Over. Any other kind returns the unspecified-error code before the program is touched.
      switch (sk)
      {
        case (uint)enum_STEPKIND.STEP_INTO:
          step = StepKind.Into;
          break;
        case (uint)enum_STEPKIND.STEP_OUT:
          step = StepKind.Out;
          break;
        case (uint)enum_STEPKIND.STEP_OVER:
          step = StepKind.Over;
          break;
        default:
          return -2147467259;
      }
      try
      {
        // No null check comes first; a missing program throws inside this try and is returned as
        // the unspecified-error code.
        debugProgram.Continue(step);
        debugProgram.DebugEngine.ContinueFromSynchronizePoint();
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        return -2147467259;
      }
      return VSConstants.S_OK;
    }

    int IDebugProgram2.Detach()
    {
      Out("IDebugProgram2.Detach");
      ((IDebugProgram2)this).Terminate();
      Dispose();
      return VSConstants.S_OK;
    }

    int IDebugProgram2.Terminate()
    {
      Out("IDebugProgram2.Terminate");
      // With a launched program, termination is requested from it. Without one, the engine's
      // handler is called directly, and it disposes this object and sends ProgramDestroy.
      if (debugProgram != null)
      {
        debugProgram.Terminate();
      }
      else if (debugEngine != null)
      {
        debugEngine.OnDebugProgramTerminated(this, null);
      }
      return VSConstants.S_OK;
    }

    int IDebugProgram2.EnumCodeContexts(IDebugDocumentPosition2 pDocPos, out IEnumDebugCodeContexts2 ppEnum)
    {
      Out("IDebugProgram2.EnumCodeContexts");
      ppEnum = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.EnumCodePaths(string pszHint, IDebugCodeContext2 pStart, IDebugStackFrame2 pFrame, int fSource, out IEnumCodePaths2 ppEnum, out IDebugCodeContext2 ppSafety)
    {
      Out("IDebugProgram2.EnumCodePaths");
      ppEnum = null;
      ppSafety = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.EnumModules(out IEnumDebugModules2 ppEnum)
    {
      Out("IDebugProgram2.EnumModules");
      ppEnum = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.EnumThreads(out IEnumDebugThreads2 ppEnum)
    {
      Out("IDebugProgram2.EnumThreads");
      ppEnum = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.GetDebugProperty(out IDebugProperty2 ppProperty)
    {
      Out("IDebugProgram2.GetDebugProperty");
      ppProperty = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.GetDisassemblyStream(uint dwScope, IDebugCodeContext2 pCodeContext, out IDebugDisassemblyStream2 ppDisassemblyStream)
    {
      Out("IDebugProgram2.GetDisassemblyStream");
      ppDisassemblyStream = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.GetENCUpdate(out object ppUpdate)
    {
      Out("IDebugProgram2.GetENCUpdate");
      ppUpdate = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
    {
      // Delegates so that both interfaces report the same engine name and GUID.
      return ((IDebugProgramNode2)this).GetEngineInfo(out pbstrEngine, out pguidEngine);
    }

    int IDebugProgram2.GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
    {
      Out("IDebugProgram2.GetMemoryBytes");
      ppMemoryBytes = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.GetName(out string pbstrName)
    {
      pbstrName = string.Empty;
      return VSConstants.S_OK;
    }

    int IDebugProgram2.GetProcess(out IDebugProcess2 ppProcess)
    {
      Out("IDebugProgram2.GetProcess");
      ppProcess = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgram2.GetProgramId(out Guid pguidProgramId)
    {
      Out("IDebugProgram2.GetProgramId");
      // Guid.Empty until OnAttach has stored the ID supplied by VS.
      pguidProgramId = _programGuid;
      return VSConstants.S_OK;
    }

    int IDebugProgram2.WriteDump(uint DUMPTYPE, string pszDumpUrl)
    {
      Out("IDebugProgram2.WriteDump");
      return VSConstants.E_NOTIMPL;
    }
    #endregion

    #region IDebugProgramNode2 Members

    int IDebugProgramNode2.GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
    {
      Out("IDebugProgramNode2.GetEngineInfo");
      pguidEngine = typeof(VsDebugEngine).GUID;
      pbstrEngine = "DevartDebugger";
      return VSConstants.S_OK;
    }

    int IDebugProgramNode2.GetProgramName(out string pbstrProgramName)
    {
      pbstrProgramName = "Simple Program";
      return VSConstants.S_OK;
    }

    int IDebugProgramNode2.Attach_V7(IDebugProgram2 pMDMProgram, IDebugEventCallback2 pCallback, uint dwReason)
    {
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgramNode2.DetachDebugger_V7()
    {
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgramNode2.GetHostMachineName_V7(out string pbstrHostMachineName)
    {
      pbstrHostMachineName = string.Empty;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgramNode2.GetHostName(uint dwHostNameType, out string pbstrHostName)
    {
      pbstrHostName = string.Empty;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugProgramNode2.GetHostPid(AD_PROCESS_ID[] pHostProcessId)
    {
      return VSConstants.E_NOTIMPL;
    }
    #endregion

    #region IDebugProgramNodeAttach2 Members

    int IDebugProgramNodeAttach2.OnAttach(ref Guid guidProgramId)
    {
      Out("IDebugProgramNodeAttach2.OnAttach");
      _programGuid = guidProgramId;
      return VSConstants.S_OK;
    }

    #endregion

    #region IDebugThread2 Members

    int IDebugThread2.EnumFrameInfo(uint dwFieldSpec, uint nRadix, out IEnumDebugFrameInfo2 ppEnum)
    {
      // Each call creates a new enumerator over the launched program's frames, formatted with the
      // requested fields and radix.
      ppEnum = new VsDebugStackFrameEnumerator(debugProgram, dwFieldSpec, nRadix, debugEngine);
      return VSConstants.S_OK;
    }

    int IDebugThread2.GetProgram(out IDebugProgram2 ppProgram)
    {
      Out("IDebugThread2.GetProgram");
      // The thread and the program are the same object, so this returns itself.
      ppProgram = this;
      return VSConstants.S_OK;
    }

    int IDebugThread2.CanSetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
    {
      Out("IDebugThread2.CanSetNextStatement");
      return VSConstants.E_NOTIMPL;
    }

    int IDebugThread2.SetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
    {
      Out("IDebugThread2.SetNextStatement");
      return VSConstants.E_NOTIMPL;
    }

    int IDebugThread2.GetLogicalThread(IDebugStackFrame2 pStackFrame, out IDebugLogicalThread2 ppLogicalThread)
    {
      Out("IDebugThread2.GetLogicalThread");
      ppLogicalThread = null;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugThread2.GetName(out string pbstrName)
    {
      pbstrName = "Simple Thread";
      return VSConstants.S_OK;
    }

    int IDebugThread2.SetThreadName(string pszName)
    {
      Out("IDebugThread2.SetThreadName");
      return VSConstants.E_NOTIMPL;
    }

    int IDebugThread2.GetThreadId(out uint pdwThreadId)
    {
      Out("IDebugThread2.GetThreadId");
      // Reports 0 as the ID of the only thread this object represents.
      pdwThreadId = 0;
      return VSConstants.S_OK;
    }

    int IDebugThread2.GetThreadProperties(uint dwFields, THREADPROPERTIES[] ptp)
    {
      Out("IDebugThread2.GetThreadProperties");
      return VSConstants.E_NOTIMPL;
    }

    int IDebugThread2.Suspend(out uint pdwSuspendCount)
    {
      Out("IDebugThread2.Suspend");
      pdwSuspendCount = 0;
      return VSConstants.E_NOTIMPL;
    }

    int IDebugThread2.Resume(out uint pdwSuspendCount)
    {
      Out("IDebugThread2.Resume");
      pdwSuspendCount = 0;
      return VSConstants.E_NOTIMPL;
    }
    #endregion

    /// <summary>
    /// Set only by OnAttach and read by GetProgramId.
    /// </summary>
    private Guid _programGuid = Guid.Empty;
    /// <summary>
    /// Set by VsDebugEngine.Attach and cleared by Dispose; Terminate and EnumFrameInfo use it.
    /// </summary>
    public VsDebugEngine debugEngine;
    /// <summary>
    /// The program the engine reports at launch; null before launch and after Dispose, which the
    /// control methods check or catch.
    /// </summary>
    public IDebugProgram debugProgram;
    /// <summary>
    /// The proxy passed to the constructor, separate from debugProgram; only Dispose uses it.
    /// </summary>
    private Debugging.VsDebugProgramProxy _debugProgram;

    public void Dispose()
    {
      Out("VsDebugProgram.Dispose");
      debugEngine = null;
      debugProgram = null;
      // The proxy is marked not alive before it is disposed. Because it is set to null, a second
      // Dispose skips this block.
      if (_debugProgram != null)
      {
        _debugProgram.Alive = false;
        if (_debugProgram is IDisposable)
        {
          (_debugProgram as IDisposable).Dispose();
        }
        _debugProgram = null;
      }
    }
  }
}
