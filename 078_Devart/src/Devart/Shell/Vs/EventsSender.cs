/*
 * Turns debug events raised by the engine into calls on the IDebugEventCallback2 supplied by the
 * debugger host. A static table maps each DebugEvent to its interface GUID and four numbers. Send
 * reads those numbers to decide whether the program and thread are passed along and which event
 * attributes are set, then wraps the arguments in a VsDebugEvent and calls the callback.
 * GetEventType uses the same table the other way, from an interface GUID back to the event kind.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
  public class EventsSender
  {
    const int THREAD_BIT = 0;
    const int PROGRAM_BIT = 1;
    const int MESSAGE_BIT = 2;

    /// <summary>
    /// These are meant as values for an event's revision number, but Send tests only for TYPE_SYNC.
    /// </summary>
    const int TYPE_ASYNC = 0;
    const int TYPE_SYNC = 1;
    const int TYPE_STOPPING = 2;

    /// <summary>
    /// Per-event table holding the interface GUID plus four numbers that Send reads back through
    /// GetMajor, GetMinor, GetRevision and GetBuild. An event that is not listed here cannot be
    /// sent. As a SortedDictionary it is enumerated in DebugEvent key order.
    /// </summary>
    static readonly SortedDictionary<DebugEvent, VersionInfo> EventInfos = 
      new SortedDictionary<DebugEvent, VersionInfo>() {
      { DebugEvent.ActivateDocument, new VersionInfo(typeof(IDebugActivateDocumentEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.Break, new VersionInfo(typeof(IDebugBreakEvent2).GUID, 1, 1, 1, 0) },
      { DebugEvent.BreakpointBound, new VersionInfo(typeof(IDebugBreakpointBoundEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.BreakpointError, new VersionInfo(typeof(IDebugBreakpointErrorEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.BreakpointUnbound, new VersionInfo(typeof(IDebugBreakpointUnboundEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.Breakpoint, new VersionInfo(typeof(IDebugBreakpointEvent2).GUID, 1, 1, 1, 0) },
      { DebugEvent.CanStop, new VersionInfo(typeof(IDebugCanStopEvent2).GUID, 1, 1, 0, 0) },
      { DebugEvent.DocumentText, new VersionInfo(typeof(IDebugDocumentTextEvents2).GUID, 0, 0, 0, 0) },
      { DebugEvent.EngineCreate, new VersionInfo(typeof(IDebugEngineCreateEvent2).GUID, 0, 0, 0, 1) },
      { DebugEvent.EntryPoint, new VersionInfo(typeof(IDebugEntryPointEvent2).GUID, 1, 1, 1, 1) },
      { DebugEvent.Error, new VersionInfo(typeof(IDebugErrorEvent2).GUID, 2, 2, 2, 0) },
      { DebugEvent.Exception, new VersionInfo(typeof(IDebugExceptionEvent2).GUID, 1, 1, 1, 1) },
      { DebugEvent.ExpressionEvaluationComplete, new VersionInfo(typeof(IDebugExpressionEvaluationCompleteEvent2).GUID, 2, 2, 2, 0) },
      { DebugEvent.InterceptExceptionComplete, new VersionInfo(typeof(IDebugInterceptExceptionCompleteEvent2).GUID, 1, 1, 1, 0) },
      { DebugEvent.LoadComplete, new VersionInfo(typeof(IDebugLoadCompleteEvent2).GUID, 1, 1, 1, 1) },
      { DebugEvent.Message, new VersionInfo(typeof(IDebugMessageEvent2).GUID, 2, 2, 2, 0) },
      { DebugEvent.ModuleLoad, new VersionInfo(typeof(IDebugModuleLoadEvent2).GUID, 1, 2, 0, 0) },
      { DebugEvent.OutputString, new VersionInfo(typeof(IDebugOutputStringEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.ProgramCreate, new VersionInfo(typeof(IDebugProgramCreateEvent2).GUID, 1, 2, 0, 1) },
      { DebugEvent.ProgramDestroy, new VersionInfo(typeof(IDebugProgramDestroyEvent2).GUID, 1, 2, 0, 0) },
      { DebugEvent.PropertyCreate, new VersionInfo(typeof(IDebugPropertyCreateEvent2).GUID, 1, 2, 0, 0) },
      { DebugEvent.PropertyDestroy, new VersionInfo(typeof(IDebugPropertyDestroyEvent2).GUID, 1, 2, 0, 0) },
      { DebugEvent.ReturnValue, new VersionInfo(typeof(IDebugReturnValueEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.StopComplete, new VersionInfo(typeof(IDebugStopCompleteEvent2).GUID, 1, 1, 1, 0) },
      { DebugEvent.StepComplete, new VersionInfo(typeof(IDebugStepCompleteEvent2).GUID, 1, 1, 1, 0) },
      { DebugEvent.SymbolSearch, new VersionInfo(typeof(IDebugSymbolSearchEvent2).GUID, 2, 2, 0, 0) },
      { DebugEvent.ThreadCreate, new VersionInfo(typeof(IDebugThreadCreateEvent2).GUID, 1, 1, 0, 1) },
      { DebugEvent.ThreadDestroy, new VersionInfo(typeof(IDebugThreadDestroyEvent2).GUID, 1, 1, 0, 0) },
      { DebugEvent.ThreadNameChanged, new VersionInfo(typeof(IDebugThreadNameChangedEvent2).GUID, 2, 2, 0, 0) }
    };

    /// <summary>
    /// Reverse lookup by a linear scan over the table. It returns true with the first matching
    /// event in key order, or false with type left as DebugEvent.Error, which then carries no
    /// meaning.
    /// </summary>
    public static bool GetEventType(Guid iid, out DebugEvent type)
    {
      bool found = false;
      type = DebugEvent.Error;
      foreach (KeyValuePair<DebugEvent, VersionInfo> pair in EventInfos)
        if (pair.Value.GetTypeId() == iid)
        {
          type = pair.Key;
          found = true;
          break;
        }
      return found;
    }

    /// <summary>
    /// The engine supplies the process, program and thread handed to the callback. Both fields are
    /// set once, in the constructor.
    /// </summary>
    VsDebugEngine engine;
    IDebugEventCallback2 callback;

    public EventsSender(VsDebugEngine debugEngine, IDebugEventCallback2 callback)
    {
      this.engine = debugEngine;
      this.callback = callback;
    }

    public void Send(DebugEvent eventType, params object[] args)
    {
      TraceLog.TraceEnter(eventType);
      // The indexer throws KeyNotFoundException for an event that is not listed in EventInfos.
      VersionInfo info = EventInfos[eventType];

      // A nonzero major number attaches the engine's program; zero passes null.
      IDebugProgram2 program = 
        (info.GetMajor() != 0 ? engine.DebugProgram : null);
      // A nonzero minor number attaches the program's current thread, which reads
      // engine.DebugProgram, so that program must already exist for such events.
      IDebugThread2 thread = 
        (info.GetMinor() != 0 ? engine.DebugProgram.DebugThread : null);
      // Only a revision equal to TYPE_SYNC makes the event synchronous; 0, 2 or any other value
      // gives EVENT_ASYNCHRONOUS.
      enum_EVENTATTRIBUTES props = 
        (info.GetRevision() == TYPE_SYNC ? 
        enum_EVENTATTRIBUTES.EVENT_SYNCHRONOUS : enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS);
      // A nonzero build number adds EVENT_STOPPING on top of the sync or async bit. Example:
      // GetRevision 1 and GetBuild 1 give EVENT_SYNCHRONOUS | EVENT_STOPPING.
      if (info.GetBuild() != 0)
        props |= enum_EVENTATTRIBUTES.EVENT_STOPPING;

      VsDebugEvent debugEvent = 
        new VsDebugEvent(engine, eventType, props, args);
      TraceLog.LogMessage("     debugEvent = " + debugEvent);

      // Copied to a local because Event takes the interface id by ref. The same props value goes
      // both into debugEvent and into the attribute argument.
      Guid iid = info.GetTypeId();
      callback.Event(
        engine, 
        engine.DebugProcess,
        program, 
        thread, 
        debugEvent,
        ref iid,
        (uint)props);
    }
  }
}
