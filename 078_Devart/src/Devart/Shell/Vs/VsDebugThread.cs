using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Debugger;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// VS implementation of thread of execution process.
  /// </summary>
  public class VsDebugThread : IDebugThread2
  {
    private uint m_ThreadId;
    private VsDebugProgram m_Program;
    private VsDebugEngine m_VsDebugEngine;
    private string m_ThreadName = "Execution Thread";

    /// <summary>
    /// Initializes a new instance of a class.
    /// </summary>
    /// <param name="program">  Program, this thread belongs to</param>
    /// <param name="debugEngine">Debug engine</param>
    public VsDebugThread(VsDebugProgram program, VsDebugEngine debugEngine)
    {
      m_Program = program;
      m_VsDebugEngine = debugEngine;
    }

    /// <summary>
    /// Get the list of stack frames.
    /// </summary>
    /// <param name="requiredFields">flags specifying required fields</param>
    /// <returns>List of stack frames with required fields</returns>
    private List<FRAMEINFO> GetFrames(enum_FRAMEINFO_FLAGS requiredFields)
    {
      List<FRAMEINFO> frames = new List<FRAMEINFO>();
      IVsLanguageInfo langInfo;
      IList<IStackFrame> stackFrames = Devart.Shell.ServiceManager.GetService<ICallStackManager>().CallStack;
      // When there is no call stack, an empty list is returned instead of null, so the enumerator
      // always gets a list.
      if (stackFrames != null)
      {
        Guid guid = Devart.Shell.ServiceManager.Debugger.DebugContext.LanguageId;
        string langName;
        // The language service is looked up by the debug context's language GUID. If the provider
        // does not return an IVsLanguageInfo, the next call throws.
        langInfo = ((IVsServiceProvider)ServiceManager.Globals[CommandSet.ServiceProviderKey]).GetService(guid) as IVsLanguageInfo;
        langInfo.GetLanguageName(out langName);
        for (int i = 0; i < stackFrames.Count; i++)
        {
          // Entries that are not IStackFrame are skipped, so the result may hold fewer entries
          // than the call stack.
          IStackFrame currentFrame = stackFrames[i] as IStackFrame;
          if (currentFrame != null)
          {
          VsDebugStackFrame csDebugStackFrame = new VsDebugStackFrame(currentFrame, this, m_VsDebugEngine, langName, guid);
            frames.Add(csDebugStackFrame.GetFrameInfo(requiredFields));
          }
        }
      }
      return frames;
    }

    #region IDebugThread2 Members

    /// <summary>
    /// Determines if a thread can execute a sepecified statement.
    /// </summary>
    /// <param name="pStackFrame">Stack frame containing statement</param>
    /// <param name="pCodeContext">Code context indicating location in source code to execute statement</param>
    /// <returns>User-custom return value</returns>
    public int CanSetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
    {
      TraceLog.TraceEnter(new object[] { });

      // Returns S_FALSE for any frame and code context, since SetNextStatement below always
      // returns E_NOTIMPL.
      return 1;
    }

    /// <summary>
    /// Obtains a list of the stack frames of this thread.
    /// </summary>
    /// <param name="dwFieldSpec">Flags indicating information to include in the enumeration</param>
    /// <param name="nRadix">Radix in which any integer values within the structure are returned</param>
    /// <param name="ppEnum">Returned enumerator object</param>
    /// <returns>User-custom return value</returns>
    public int EnumFrameInfo(uint dwFieldSpec, uint nRadix, out IEnumDebugFrameInfo2 ppEnum)
    {
      TraceLog.TraceEnter(new object[] { dwFieldSpec, nRadix });

      List<FRAMEINFO> frames = GetFrames((enum_FRAMEINFO_FLAGS)dwFieldSpec);
      // The enumerator takes a snapshot built at this moment. Later changes to the call stack are
      // not reflected in it.
      ppEnum = new VsDebugFrameInfoEnumerator(frames);

      return 0;
    }

    /// <summary>
    /// Gets the logical thread for the specified physical stack frame.
    /// </summary>
    /// <param name="pStackFrame">Stack frame for which to get information</param>
    /// <param name="ppLogicalThread">Returned logical thread for the specified frame</param>
    /// <returns>User-custom return value</returns>
    public int GetLogicalThread(IDebugStackFrame2 pStackFrame, out IDebugLogicalThread2 ppLogicalThread)
    {
      TraceLog.TraceEnter(new object[] { });
      // Reports success but returns a null logical thread, so callers must handle a null result.
      ppLogicalThread = null;
      return 0;
    }

    /// <summary>
    /// Gets a name for a thread.
    /// </summary>
    /// <param name="pbstrName">Returned thread name.</param>
    /// <returns>User-custom return value</returns>
    public int GetName(out string pbstrName)
    {
      TraceLog.TraceEnter(new object[] { });
      pbstrName = this.m_ThreadName;
      return 0;
    }

    /// <summary>
    /// Gets the program that contains this thread.
    /// </summary>
    /// <param name="ppProgram">Returned program containing this thread</param>
    /// <returns>User-custom return value</returns>
    public int GetProgram(out IDebugProgram2 ppProgram)
    {
      TraceLog.TraceEnter(new object[] { });
      ppProgram = this.m_Program;
      return 0;
    }

    /// <summary>
    /// Gets a unique identifier for the thread.
    /// </summary>
    /// <param name="pdwThreadId">Returned unique identifier for the thread</param>
    /// <returns>User-custom return value</returns>
    public int GetThreadId(out uint pdwThreadId)
    {
      TraceLog.TraceEnter(new object[] { });
      // m_ThreadId is never assigned in this class, so every thread reports the default ID of 0.
      pdwThreadId = this.m_ThreadId;
      return 0;
    }

    /// <summary>
    /// Gets the properties for this thread.
    /// </summary>
    /// <param name="dwFields">Fields in a THREADPROPERTIES structure to be filled in</param>
    /// <param name="ptp">Returned structure containing the requested properties</param>
    /// <returns>User-custom return value</returns>
    public int GetThreadProperties(uint dwFields, THREADPROPERTIES[] ptp)
    {
      TraceLog.TraceEnter(new object[] { dwFields });

      // A null or empty array is ignored and S_OK is still returned.
      if (ptp != null && ptp.Length > 0)
      {
        uint retvFields = dwFields;
        // THREADPROPERTIES is a struct, so curr is a copy. It must be written back into ptp[0] at
        // the end, or none of the changes would reach the caller.
        THREADPROPERTIES curr = ptp[0];

        //Fill reply struct as requested with only supported fields
        if ((retvFields & (uint)enum_THREADPROPERTY_FIELDS.TPF_ID) != 0)
        {
          curr.dwThreadId = this.m_ThreadId;
          // Fields are OR-ed into the caller's existing dwFields rather than replacing it. Any
          // bits already set in ptp[0] are kept.
          curr.dwFields |= (uint)enum_THREADPROPERTY_FIELDS.TPF_ID;
        }
        if ((retvFields & (uint)enum_THREADPROPERTY_FIELDS.TPF_NAME) != 0)
        {
          curr.bstrName = this.m_ThreadName;
          curr.dwFields |= (uint)enum_THREADPROPERTY_FIELDS.TPF_NAME;
        }
        if ((retvFields & (uint)enum_THREADPROPERTY_FIELDS.TPF_SUSPENDCOUNT) != 0)
        {
          // Suspend is not implemented, so the suspend count is always zero.
          curr.dwSuspendCount = 0;
          curr.dwFields |= (uint)enum_THREADPROPERTY_FIELDS.TPF_SUSPENDCOUNT;
        }
        if ((retvFields & (uint)enum_THREADPROPERTY_FIELDS.TPF_STATE) != 0)
        {
          // The state is always reported as running, whatever the debugger is doing.
          curr.dwThreadState = (uint)enum_THREADSTATE.THREADSTATE_RUNNING;
          curr.dwFields |= (uint)enum_THREADPROPERTY_FIELDS.TPF_STATE;
        }
        if ((retvFields & (uint)enum_THREADPROPERTY_FIELDS.TPF_PRIORITY) != 0)
        {
          curr.bstrPriority = "Normal";
          curr.dwFields |= (uint)enum_THREADPROPERTY_FIELDS.TPF_PRIORITY;
        }

        ptp[0] = curr;
      }
      return 0;
    }

    /// <summary>
    /// Resumes the execution of the thread. Not implemented.
    /// </summary>
    /// <param name="pdwSuspendCount">Returned SuspendCount. Always zero.</param>
    /// <returns>E_NOTIMPL.</returns>
    public int Resume(out uint pdwSuspendCount)
    {
      TraceLog.TraceEnter(new object[] { });
      pdwSuspendCount = 0;
      return unchecked((int)(0x80004001)); //not implemented
    }

    /// <summary>
    /// Sets the next statement to be executed in a given stack frame.
    /// </summary>
    /// <param name="pStackFrame">Stack frame to contain the next statement</param>
    /// <param name="pCodeContext">Code context indicating the location to which to set the next statement</param>
    /// <returns>User-custom return value</returns>
    public int SetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
    {
      TraceLog.TraceEnter(new object[] { });
      return unchecked((int)(0x80004001)); //not implemented
    }

    /// <summary>
    /// Sets a name for the thread.
    /// </summary>
    /// <param name="pszName">Thread name to be set</param>
    /// <returns>User-custom return value</returns>
    public int SetThreadName(string pszName)
    {
      TraceLog.TraceEnter(new object[] { pszName });
      // The name is stored as given, including null, and GetName returns it as is.
      this.m_ThreadName = pszName;
      return 0;
    }

    /// <summary>
    /// Suspends the execution of the thread. Not implemented.
    /// </summary>
    /// <param name="pdwSuspendCount">Returned suspend count. Always zero.</param>
    /// <returns>E_NOTIMPL.</returns>
    public int Suspend(out uint pdwSuspendCount)
    {
      TraceLog.TraceEnter(new object[] { });
      pdwSuspendCount = 0;
      return unchecked((int)(0x80004001)); //not implemented
    }

    #endregion
  }
}
