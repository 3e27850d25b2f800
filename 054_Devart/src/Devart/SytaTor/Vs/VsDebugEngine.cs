/*
 * Bridges the Visual Studio debugger interfaces to the product's own debug engine. VS calls
 * Attach, which creates a VsDebugProgram, keeps the event callback and launches the configured
 * engine suspended. Events from that engine come back through the handlers wired in the
 * DebugEngine setter and are sent to VS as VsDebugEvent objects through SendEvent. Termination
 * disposes the program, unhooks the engine, sends ProgramDestroy and only then drops the callback.
 * Break and continue requests from VS are passed on to the VsDebugProgram created in Attach.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.Vs
{
  using Devart.SytaTor.Utils;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.Debugger.Interop;
  using Microsoft.VisualStudio.OLE.Interop;

  [ComVisible(true)]
  [Guid(VsDebugGuids.guidDbgEngineString)]
  public class VsDebugEngine : IDebugEngine2
  {
    public VsDebugEngine()
    {
      Out("VsDebugEngine");
    }

    public static void Out(string str)
    {
    }

    public VsDebugProgram DebugProgram
    {
      get { return _debugProgram; }
    }

    public IDebugEventCallback2 DebugEventCallback
    {
      get { return _eventCallback; }
    }

    public IDebugEngine DebugEngine
    {
      get { return _debugEngine; }
      set
      {
        // Reassigning the same instance does nothing, so handlers are never subscribed twice.
        // Otherwise the old engine is unhooked before the new one is hooked, and assigning null
        // only unhooks.
        if (_debugEngine != value)
        {
          if (_debugEngine != null)
          {
            _debugEngine.ProgramLaunched -= OnDebugProgramLaunched;
            _debugEngine.ProgramBreak -= OnDebugProgramBreak;
            _debugEngine.ProgramTerminated -= OnDebugProgramTerminated;
            _debugEngine.EngineError -= OnDebugEngineError;
            _debugEngine.InterpreterError -= OnInterpreterError;
            _debugEngine.UnhandledException -= OnUnhandledExeptionOccured;
          }

          _debugEngine = value;
          if (_debugEngine != null)
          {
            _debugEngine.ProgramLaunched += OnDebugProgramLaunched;
            _debugEngine.ProgramBreak += OnDebugProgramBreak;
            _debugEngine.ProgramTerminated += OnDebugProgramTerminated;
            _debugEngine.EngineError += OnDebugEngineError;
            _debugEngine.InterpreterError += OnInterpreterError;
            _debugEngine.UnhandledException += OnUnhandledExeptionOccured;
          }
        }
      }
    }

    /// <summary>
    /// Builds the event from this engine, the event kind and its arguments, then returns the
    /// HRESULT of Send. If construction throws, the exception is traced and the unspecified-error
    /// code is returned without sending anything.
    /// </summary>
    public int SendEvent(DebugEvent debugEvent, params object[] args)
    {
      VsDebugEvent eventObj = null;
      try
      {
        eventObj = new VsDebugEvent(this, debugEvent, args);
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        return -2147467259;//unspecyfied error
      }
      return eventObj.Send();
    }

    private IDebugEngine _debugEngine;
    private VsDebugProgram _debugProgram;
    private IDebugEventCallback2 _eventCallback;

    /// <summary>
    /// Needs Attach to have run first, because _debugProgram is created there. The launched program
    /// is stored on it before the four start-up events go out in this order.
    /// </summary>
    public void OnDebugProgramLaunched(object sender, DebugProgramEventArgs e)
    {
      _debugProgram.DebugProgram = e.DebugProgram;
      SendEvent(DebugEvent.EngineCreate);
      SendEvent(DebugEvent.ProgramCreate);
      SendEvent(DebugEvent.LoadComplete);
      SendEvent(DebugEvent.EntryPoint);
    }

    public void OnDebugProgramBreak(object sender, DebugProgramEventArgs e)
    {
      SendEvent(DebugEvent.Break);
    }

    public void OnDebugProgramTerminated(object sender, DebugProgramEventArgs e)
    {
      // Also runs with e = null from Attach's error path and from VsDebugProgram.Terminate, so e
      // is not read here.
      if (_debugProgram != null)
      {
        _debugProgram.Dispose();
        _debugProgram = null;
      }
      // Clearing the property runs the setter, which unsubscribes every handler from the engine.
      DebugEngine = null;
      // ProgramDestroy is sent before _eventCallback is cleared, so DebugEventCallback still
      // returns the callback while this event is built.
      SendEvent(DebugEvent.ProgramDestroy);
      _eventCallback = null;
    }

    public void OnDebugEngineError(object sender, DebugErrorEventArgs e)
    {
    }

    public void OnInterpreterError(object sender, DebugErrorEventArgs e)
    {
    }

    public void OnUnhandledExeptionOccured(object sender, DebugErrorEventArgs e)
    {
    }

    #region IDebugEngine2 Members

    public int Attach(IDebugProgram2[] rgpPrograms, IDebugProgramNode2[] rgpProgramNodes, uint celtPrograms, IDebugEventCallback2 pCallback, uint dwReason)
    {
      Out("IDebugEngine2.Attach");
      // The debugger service must be a VsDebugProvider; any other type makes this cast throw.
      VsDebugProvider debugProvider = (VsDebugProvider)ServiceManager.Debugger;
      _debugProgram = debugProvider.CreateDebugProgram();
      _debugProgram.DebugEngine = this;
      _eventCallback = pCallback;
      try
      {
        DebugEngine = debugProvider.GetDebugEngine(debugProvider.GetDebugSettings().DebugEngine);
        DebugEngine.LaunchSuspended(debugProvider.GetDebugSettings());
      }
      catch (Exception ex)
      {
        // On failure to get or launch the engine, the error is shown and the same teardown as a
        // normal termination is run.
        ServiceManager.Messages.ShowError(null, ex);
        OnDebugProgramTerminated(this, null);
        return VSConstants.S_OK;
      }

      return VSConstants.S_OK;
    }

    public int CauseBreak()
    {
      Out("IDebugEngine2.CauseBreak");
      // E_UNEXPECTED is returned before Attach and after termination, when no program exists.
      if (_debugProgram == null)
      {
        return VSConstants.E_UNEXPECTED;
      }
      return ((IDebugProgram2)_debugProgram).CauseBreak();
    }

    public int ContinueFromSynchronousEvent(IDebugEvent2 pEvent)
    {
      Out("IDebugEngine2.ContinueFromSynchronousEvent");
      if (_debugProgram == null)
      {
        return VSConstants.E_UNEXPECTED;
      }

      // pEvent is not examined; continuing with a null thread goes to VsDebugProgram's Continue,
      // which applies the provider's preferred step mode.
      int hr = ((IDebugProgram2)_debugProgram).Continue(null);
      return hr;
    }

    public int CreatePendingBreakpoint(IDebugBreakpointRequest2 pBPRequest, out IDebugPendingBreakpoint2 ppPendingBP)
    {
      Out("IDebugEngine2.CreatePendingBreakpoint");
      ppPendingBP = null;
      try
      {
        ppPendingBP = new VsDebugPendingBreakpoint(this, pBPRequest);
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        return -2147467259;  //unspecyfied error
      }
      return VSConstants.S_OK;
    }

    public int DestroyProgram(IDebugProgram2 pProgram)
    {
      Out("IDebugEngine2.DestroyProgram");
      return VSConstants.E_NOTIMPL;
    }

    public int EnumPrograms(out IEnumDebugPrograms2 ppEnum)
    {
      Out("IDebugEngine2.EnumPrograms");
      ppEnum = null;
      return VSConstants.E_NOTIMPL;
    }

    public int GetEngineId(out Guid pguidEngine)
    {
      Out("IDebugEngine2.GetEngineId");
      // Reads the Guid attribute on the class, the same value VsDebugProgram reports from
      // GetEngineInfo.
      pguidEngine = this.GetType().GUID;
      return VSConstants.S_OK;
    }

    public int RemoveAllSetExceptions(ref Guid guidType)
    {
      Out("IDebugEngine2.RemoveAllSetExceptions");
      return VSConstants.E_NOTIMPL;
    }

    public int RemoveSetException(EXCEPTION_INFO[] pException)
    {
      Out("IDebugEngine2.RemoveSetException");
      return VSConstants.E_NOTIMPL;
    }

    public int SetException(EXCEPTION_INFO[] pException)
    {
      Out("IDebugEngine2.SetException");
      return VSConstants.E_NOTIMPL;
    }

    public int SetLocale(ushort wLangID)
    {
      Out("IDebugEngine2.SetLocale");
      return VSConstants.S_OK;
    }

    public int SetMetric(string pszMetric, object varValue)
    {
      Out("IDebugEngine2.SetMetric");
      return VSConstants.S_OK;
    }

    public int SetRegistryRoot(string pszRegistryRoot)
    {
      Out("IDebugEngine2.SetRegistryRoot");
      return VSConstants.S_OK;
    }

    #endregion
  }
}
