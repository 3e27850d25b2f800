/*
 * Runs IDE debug sessions by launching an external debugger process through the shell debugger and
 * linking back to it over a loopback .NET Remoting channel. StartDebugSession opens the channel,
 * publishes a VsDebugProgramProxy singleton, and passes the channel URL and a launcher GUID to the
 * debugger executable. When the proxy raises OnProgramCreate, a VsDebugProgram is wired into it
 * and SessionStarted fires. Engine events and shell mode changes update the shared session flags,
 * the program list and the run-to-cursor breakpoint. A design-mode change tears the session down,
 * and a polling timer then runs the deferred restart and error-list activation. Debugger commands
 * are registered here, and edits made during a session can trigger a save-and-restart.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Debugger.Interop;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Debugging;
using Devart.Shell.Interop;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Drawing.Design;
using Devart.Shell.Vs;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Serves as the debugger service, the shell debugger mode-change sink and a debug event
	/// callback at once, so one instance holds all session state.
	/// </summary>
	public class VsDebuggerService : IDebuggerService, IVsDebuggerEvents, IDebugEventCallback2
	{
		/// <summary>
		/// Assigned to RemotingConfiguration only when no remoting application name has been set
		/// yet.
		/// </summary>
		private static string ApplicationName = "ServiceApplication";
		/// <summary>
		/// Used both as the well-known URI of the proxy singleton and as the key for GetUrlsForUri,
		/// so the URL handed to the debugger process resolves to that proxy.
		/// </summary>
		private static string UriName = "MyURI";
		/// <summary>
		/// The 32-bit or 64-bit executable is chosen by IntPtr.Size, so it matches the bitness of
		/// the current process.
		/// </summary>
		private static string DebuggerFileName32 = "DevartDebugger32.exe";
		private static string DebuggerFileName64 = "DevartDebugger64.exe";

    /// <summary>
    /// Stores the moniker in the shared globals and returns it unchanged, so a call can wrap an
    /// expression inline.
    /// </summary>
    public static string SaveLastMoniker(string moniker) {
      ServiceManager.Globals[Constants.LastDebugDocumentMoniker] = moniker;
      return moniker;
    }

    /// <summary>
    /// If a moniker was stored and matches the input ignoring case, it returns the stored spelling;
    /// otherwise it returns the input. For example, with "C:\A.sql" stored, "c:\a.sql" comes back
    /// as "C:\A.sql".
    /// </summary>
    public static string FilterMoniker(string moniker) {
      if (!ServiceManager.Globals.GetVariableExists(Constants.LastDebugDocumentMoniker))
        return moniker;

      string lastMoniker = ServiceManager.Globals[Constants.LastDebugDocumentMoniker] as string;
      string myMoniker = lastMoniker;
      if ((lastMoniker != null) && string.Compare(myMoniker, moniker, true) == 0)
        moniker = lastMoniker;

      return moniker;
    }

    /// <summary>
    /// hasDebugSession is set just before the launch and cleared in OnSessionTerminated; breakMode
    /// starts true and is reset to true on teardown.
    /// </summary>
    private bool hasDebugSession = false;
    private bool breakMode = true;

    private bool programLaunched = false;
    /// <summary>
    /// Set when the session starts with a non-empty start point; OnProgramLaunched consumes it, and
    /// RunToCursor clears it.
    /// </summary>
    private bool runToCursor = false;
    /// <summary>
    /// While set, OnSessionTerminated keeps the target's engine and data, and OnDebugModeExited
    /// starts the same target again.
    /// </summary>
    private bool restartDebugging = false;
    /// <summary>
    /// Set by an interpreter error that names a document; the error list is activated only later,
    /// in OnDebugModeExited.
    /// </summary>
    private bool activateErrorList = false;

    /// <summary>
    /// Caches engines by GUID so the event handlers in GetDebugEngine are attached only once per
    /// engine.
    /// </summary>
    private Hashtable debugEngines = new Hashtable();
    /// <summary>
    /// Programs reported as launched. Index 0 is treated as the current program, and removing the
    /// last one ends the session.
    /// </summary>
    private ArrayList debugPrograms = new ArrayList();
    private DebugTarget debugTarget;
    private StepKind startupType;
    private Point cursorPosition;
    /// <summary>
    /// Temporary breakpoint for run-to-cursor; UpdateBreakpoints deletes it at the next break or on
    /// program termination.
    /// </summary>
    private IBreakpoint virtualBreakpoint;
    /// <summary>
    /// Taken from the SessionStarting handler's arguments, passed to the started and terminated
    /// events, and cleared after teardown.
    /// </summary>
    private string initialDocumentMoniker = String.Empty;
    private bool anyEngagedDocumentChanged;
    /// <summary>
    /// Monikers edited during the session, each listed once; they are saved before a
    /// save-and-restart.
    /// </summary>
    private ArrayList unsavedDocuments = new ArrayList();
    private bool saveChangedDocuments;

    /// <summary>
    /// A Windows Forms timer, so its Tick runs on the UI thread.
    /// </summary>
    private Timer restartTimer;

    private IVsDebugger vsDebugger;
    private uint debuggerEventsCookie;
    private TcpChannel tcpChannel = null;

    private VsDebugProgram debugProgram = null;

    private EventHandler<DebugSessionCancelEventArgs> sessionStarting;
    private EventHandler<DebugSessionEventArgs> sessionStarted;
    private EventHandler<DebugSessionCancelEventArgs> sessionTerminating;
    private EventHandler<DebugSessionEventArgs> sessionTerminated;

    /// <summary>
    /// Registers the debugger commands first, then subscribes to the shell debugger's mode changes
    /// and debug events, the proxy creation event, and document change and close notifications.
    /// </summary>
    public VsDebuggerService(IVsServiceProvider serviceProvider) {
      this.RegisterCommandHandlers();
      ServiceManager.Globals[Constants.LastDebugDocumentMoniker] = String.Empty;

      vsDebugger = serviceProvider.GetService(typeof(SVsShellDebugger)) as IVsDebugger;
      vsDebugger.AdviseDebuggerEvents(this as IVsDebuggerEvents, out debuggerEventsCookie);
      vsDebugger.AdviseDebugEventCallback(this);
      // An application name already set elsewhere is left as it is.
      if (RemotingConfiguration.ApplicationName == null)
        RemotingConfiguration.ApplicationName = ApplicationName;

      // OnProgramCreate is a static event, so this instance is notified about every proxy created
      // in the process.
      VsDebugProgramProxy.OnProgramCreate += new EventHandler(OnDebugProgramCreate);

      ServiceManager.Documents.DocumentChanged += new DocumentEventHandler(OnDocumentChanged);
      ServiceManager.Documents.DocumentClosing += new DocumentClosingEventHandler(OnDocumentClosing);

      // Every 50 ms the timer retries OnDebugModeExited until no modal dialog is open.
      restartTimer = new Timer();
      restartTimer.Interval = 50;
      restartTimer.Tick += new EventHandler(restartTimer_Tick);
    }

    public VsDebugProgram DebugProgram {
      get { return debugProgram; }
      set { debugProgram = value; }
    }

    public IDebugTarget DebugTarget {
      get { return debugTarget; }
    }

    public StepKind LastStepKind {
      get { return startupType; }
      set { startupType = value; }
    }

    /// <summary>
    /// The engine GUID follows the IDE major version: 8, 9 or 10, and any other version throws. One
    /// VsDebugProgram fills all four proxy roles, and SessionStarted is raised with the stored
    /// initial moniker. The sender must be a VsDebugProgramProxy.
    /// </summary>
    private void OnDebugProgramCreate(object sender, EventArgs args) {
      Guid debugEngineGuid = Guid.Empty;
      if (ServiceManager.Shell.IdeVersion.Major == 8) {
        debugEngineGuid = typeof(VsDebugEngine80).GUID;
      }
      else if (ServiceManager.Shell.IdeVersion.Major == 9) {
        debugEngineGuid = typeof(VsDebugEngine90).GUID;
      }
      else if (ServiceManager.Shell.IdeVersion.Major == 10) {
        debugEngineGuid = typeof(VsDebugEngine100).GUID;
      }
      else {
        throw new InvalidOperationException("Unknown IDE version.");
      }

      VsDebugProgramProxy debugProgramProxy = sender as VsDebugProgramProxy;
      debugProgram = new VsDebugProgram(debugProgramProxy, debugEngineGuid);
      debugProgramProxy.Program = debugProgram;
      debugProgramProxy.ProgramNode = debugProgram;
      debugProgramProxy.ProgramNodeAttach = debugProgram;
      debugProgramProxy.Thread = debugProgram;
      
      if (sessionStarted != null) {
        DebugSessionEventArgs sessionArgs = new DebugSessionEventArgs(debugTarget);
        sessionArgs.InitialMoniker = initialDocumentMoniker;

        sessionStarted(this, sessionArgs);
			}
    }

    private void OpenTcpChannel() {
      CloseTcpChannel();

      for (int i = 5017; i < 6000; i++) {
        try {
          Hashtable channelProperties = new Hashtable();
          channelProperties["port"] = i;
          channelProperties["bindTo"] = "127.0.0.1";
          channelProperties["rejectRemoteRequests"] = true;
          tcpChannel = new TcpChannel(channelProperties, null, null);
        }
        catch (Exception exception) {
          Tracer.WriteException(exception);
          continue;
        }
        break;
      }

      if (tcpChannel == null)
        throw new Exception("Could not find free port!");

      // The channel is registered before the proxy type is published, so the singleton is
      // reachable on the chosen port.
      ChannelServices.RegisterChannel(tcpChannel, false);
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(VsDebugProgramProxy), UriName, WellKnownObjectMode.Singleton);
    }

    private void CloseTcpChannel() {
      // Only drops the reference; OnSessionTerminated disposes the program before calling this.
      debugProgram = null;

      if (tcpChannel != null) {
        ChannelServices.UnregisterChannel(tcpChannel);
        tcpChannel = null;
      }
    }

    /// <summary>
    /// Tears the session down in a fixed order. The program is disposed and the channel is closed.
    /// The "finished" output line is written only if a session was active, since the flag is
    /// cleared at the same time. Flags and the program list are then reset. SessionTerminated is
    /// raised before the initial moniker is cleared, so its handlers still see that moniker.
    /// </summary>
    private void OnSessionTerminated() {
      if (debugProgram != null) {
        debugProgram.Dispose();
        debugProgram = null;
      }
      CloseTcpChannel();

			if (hasDebugSession) {
				hasDebugSession = false;

        ServiceManager.Output.OutputString("Debug",
          String.Format(DebuggerSR.DebugFinishedOutput, DateTime.Now), false);
			}

      programLaunched = false;
      breakMode = true;
      debugPrograms.Clear();
      // During a restart the engine and target data are kept, because OnDebugModeExited relaunches
      // with them.
      if (!restartDebugging && debugTarget != null) {
        debugTarget.DebugEngine = Guid.Empty;
        debugTarget.TargetData = null;
      }
      startupType = StepKind.None;
      anyEngagedDocumentChanged = false;

      if (sessionTerminated != null) {
        DebugSessionEventArgs sessionArgs = new DebugSessionEventArgs(debugTarget);
        sessionArgs.InitialMoniker = initialDocumentMoniker;

        sessionTerminated(this, sessionArgs);
      }
      initialDocumentMoniker = String.Empty;
    }


    /// <summary>
    /// The timer stops on its first tick, so each Start gives one attempt; OnDebugModeExited starts
    /// it again if a dialog is still up.
    /// </summary>
    private void restartTimer_Tick(object sender, EventArgs e) {
      restartTimer.Stop();
      OnDebugModeExited(null, EventArgs.Empty);
    }

    /// <summary>
    /// Does nothing while a dialog other than the main window owns input, and polls again through
    /// the timer instead. The restart flag is cleared before saving, so if any save fails the
    /// method returns without relaunching. The finally block still clears the save flag and the
    /// list.
    /// </summary>
    private void OnDebugModeExited(object param, EventArgs e) {
      if (ServiceManager.Windows.DialogOwner.Handle != ServiceManager.MainWindow.Handle) {
        restartTimer.Start();
        return;
      }

      try {
        if (activateErrorList) {
          activateErrorList = false;
          ServiceManager.ErrorList.Window.Activate();
        }

        if (restartDebugging) {
          restartDebugging = false;

          if (saveChangedDocuments) {

            for (int i = 0; i < unsavedDocuments.Count; i++) {
              IDocument doc = ServiceManager.Documents.FindDocument((string)unsavedDocuments[i]);
              if (doc != null) {
                if (!ServiceManager.Documents.SaveDocument(doc, SaveOptions.None, String.Empty))
                  return;
              }
            }
          }

          // Replays the previous target with its engine, initial step, start point, type and data.
          StartDebugSession(debugTarget.DebugEngine, debugTarget.InitialStep, debugTarget.StartPoint, debugTarget.TargetType, debugTarget.TargetData);
        }
      }
      finally {
        saveChangedDocuments = false;
        unsavedDocuments.Clear();
      }
    }


    #region IVsDebuggerEvents Members

    /// <summary>
    /// A change to design mode means debugging has ended. Teardown runs at once, and the restart
    /// and error-list work is left to the timer so it runs after this callback. Other modes are
    /// ignored.
    /// </summary>
    public int OnModeChange(DBGMODE dbgmodeNew) {
      if (dbgmodeNew == DBGMODE.DBGMODE_Design) {
        OnSessionTerminated();
        restartTimer.Start();
      }

      return VSConstants.S_OK;
    }

    #endregion

    #region IDebugEventCallback2 Members

    /// <summary>
    /// Acknowledges every debug event without acting on it.
    /// </summary>
    public int Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib) {
      return VSConstants.S_OK;
    }

    #endregion

    #region IDebuggerService Members

    public bool HasDebugSession {
      get { return hasDebugSession; }
      set { hasDebugSession = value; }
    }

    public bool BreakMode {
      get { return breakMode; }
      set { breakMode = value; }
    }

    public bool ProgramLaunched {
      get { return programLaunched; }
      set { programLaunched = value; }
    }

    /// <summary>
    /// Returns the first launched program, or null when none has been reported.
    /// </summary>
    public IDebugProgram CurrentProgram {
      get {
        if (debugPrograms == null || debugPrograms.Count <= 0)
          return null;

        return debugPrograms[0] as IDebugProgram;
      }
    }

    /// <summary>
    /// Throws when there is no session. Otherwise it evaluates the expression in the top stack
    /// frame of the first program and converts the result with Convert.ToString. It returns null
    /// when no program exists.
    /// </summary>
    public string Evaluate(string expression) {
      if (!HasDebugSession)
        throw new InvalidOperationException();

      string result = null;

      IDebugProgram program = debugPrograms == null || debugPrograms.Count <= 0 ? null : (IDebugProgram)debugPrograms[0];
      if (program != null)
        result = Convert.ToString(((IStackFrame)program.CallStack[0]).EvaluateExpression(expression));

      return result;
    }

    /// <summary>
    /// Prefers the program wrapped by the remoting VsDebugProgram and falls back to the first
    /// launched program. It returns true if any frame in the call stack matches the document under
    /// MiscUtils.CompareMonikers.
    /// </summary>
    public bool IsDocumentDebugging(string document) {
      IDebugProgram program = null;
      if (debugProgram != null && debugProgram.debugProgram != null) {
        program = debugProgram.debugProgram;
      }
      else if (debugPrograms.Count > 0 && debugPrograms[0] != null) {
        program = debugPrograms[0] as IDebugProgram;
      }

      if (program == null)
        return false;

      IList callStack = program.CallStack;
      foreach (IStackFrame stackFrame in callStack) {
        if (MiscUtils.CompareMonikers(stackFrame.DocumentContext.Document, document)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Uses the same program lookup as IsDocumentDebugging and returns the editor factory of the
    /// first matching frame. It returns Guid.Empty when there is no session, no program or no
    /// match.
    /// </summary>
    public Guid GetDocumentFactoryId(string document) {
      if (!HasDebugSession)
        return Guid.Empty;

      IDebugProgram program = null;
      if (debugProgram != null && debugProgram.debugProgram != null) {
        program = debugProgram.debugProgram;
      }
      else if (debugPrograms.Count > 0 && debugPrograms[0] != null) {
        program = debugPrograms[0] as IDebugProgram;
      }

      if (program == null)
        return Guid.Empty;

      IList callStack = program.CallStack;
      foreach (IStackFrame stackFrame in callStack) {
        if (MiscUtils.CompareMonikers(stackFrame.DocumentContext.Document, document)) {
          return stackFrame.DocumentContext.EditorFactoryId;
        }
      }
      return Guid.Empty;
    }

    /// <summary>
    /// Resolves an engine through ServiceManager on first request, caches it and subscribes to its
    /// six events; later calls return the cached instance.
    /// </summary>
    public IDebugEngine GetDebugEngine(Guid debugEngineId) {
      IDebugEngine engine = debugEngines[debugEngineId] as IDebugEngine;
      if (engine == null) {
        engine = ServiceManager.GetService(debugEngineId) as IDebugEngine;
        debugEngines[debugEngineId] = engine;

        engine.ProgramBreak += new EventHandler<DebugProgramEventArgs>(OnProgramBreak);
        engine.ProgramLaunched += new EventHandler<DebugProgramEventArgs>(OnProgramLaunched);
        engine.ProgramTerminated += new EventHandler<DebugProgramEventArgs>(OnProgramTerminated);
        engine.EngineError += new EventHandler<DebugErrorEventArgs>(OnEngineError);
        engine.InterpreterError += new EventHandler<DebugErrorEventArgs>(OnInterpreterError);
        engine.UnhandledException += new EventHandler<DebugErrorEventArgs>(OnExeption);
      }

      return engine;
    }

    /// <summary>
    /// Clears runToCursor so a launch-time request is not repeated. It acts only in a session that
    /// is in break mode: it creates a breakpoint at the position for the first program's engine and
    /// binds it. If binding fails, the error is shown and the breakpoint is dropped; on success,
    /// LastStepKind becomes RunToCursor. Without a session nothing happens.
    /// </summary>
    public void RunToCursor(IDebugDocument document, Point position) {
      if (document == null)
        return;

      runToCursor = false;

      if (hasDebugSession) {

        if (BreakMode) {
          IDebugProgram program = (IDebugProgram)debugPrograms[0];
          virtualBreakpoint = program.DebugEngine.CreateBreakpoint(new BreakpointRequest(program.DebugEngine.GetType().GUID, document.Moniker, document.EditorFactoryId, position));

          if (virtualBreakpoint != null) {
            try {
              virtualBreakpoint.Bind();
            } catch (Exception e) {
              Tracer.WriteException(e);
              ServiceManager.Messages.ShowError(null, e);

              virtualBreakpoint = null;
              return;
            }
          }

          LastStepKind = StepKind.RunToCursor;
				}
				else {
          ServiceManager.Messages.ShowError(null, "Unable perform this action in run mode!");
				}
      }
    }

    /// <summary>
    /// Removes the run-to-cursor breakpoint once it has served, so it cannot trigger again.
    /// </summary>
    private void UpdateBreakpoints() {
      if (virtualBreakpoint != null) {
        virtualBreakpoint.Delete();
        virtualBreakpoint = null;
      }
    }

    /// <summary>
    /// Throws if a session already exists. SessionStarting handlers may cancel before any channel
    /// or process is created. The debugger executable is then launched with the arguments
    /// "{launcher GUID} channel URL", using the braced GUID format and a single space. All
    /// unmanaged buffers are freed after the launch call, whether or not it succeeds.
    /// </summary>
    public void StartDebugSession(Guid debugEngine, StepKind inititialStep, Point runToPoint, DebugTargetType targetType, object targetData) {
      if (HasDebugSession)
        throw new MessageException(ErrorsRes.DebugSessionExists);

      debugTarget = new DebugTarget(debugEngine, inititialStep, targetType, targetData);
      debugTarget.StartPoint = runToPoint;

      if (sessionStarting != null) {
        DebugSessionCancelEventArgs sessionArgs = new DebugSessionCancelEventArgs(debugTarget);
        sessionStarting(this, sessionArgs);
        
        if (sessionArgs.Cancel)
          return;

        initialDocumentMoniker = sessionArgs.InitialMoniker;
      }

      // The channel must be open before the URL can be read from it.
      OpenTcpChannel();

      string commandLine;
      string debugProgramUrl = tcpChannel.GetUrlsForUri(UriName)[0];
      commandLine = debugProgramUrl;
      
      Guid launcherGuid = Guid.Empty;
      Guid eeGuid = Guid.Empty;
      if (ServiceManager.Shell.IdeVersion.Major == 8) {
        eeGuid = typeof(VsDebugEngine80).GUID;
        launcherGuid = typeof(VsDebugProgramLauncher80).GUID;
      } else if (ServiceManager.Shell.IdeVersion.Major == 9) {
        eeGuid = typeof(VsDebugEngine90).GUID;
        launcherGuid = typeof(VsDebugProgramLauncher90).GUID;
      }
      else if (ServiceManager.Shell.IdeVersion.Major == 10) {
        eeGuid = typeof(VsDebugEngine100).GUID;
        launcherGuid = typeof(VsDebugProgramLauncher100).GUID;
      }
      else {
        throw new InvalidOperationException("Unknown IDE version.");
      }

      commandLine = launcherGuid.ToString("B") + " " + commandLine;
      IntPtr bssliCmdLine = Marshal.StringToBSTR(commandLine);

      VsDebugTargetInfo info = new VsDebugTargetInfo();
      string path = (string)ServiceManager.Globals["DebuggerPath"];
      // The executable is looked up in the folder stored in the DebuggerPath global.
      string exePath = Path.Combine(path, IntPtr.Size == 8 ? DebuggerFileName64 : DebuggerFileName32);
      info.cbSize = (uint)Marshal.SizeOf(info);
      info.clsidCustom = Guid.Empty;
      info.dlo = DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
      info.bstrExe = Marshal.StringToBSTR(exePath);
      info.bstrArg = bssliCmdLine;         // command line arguments
      info.bstrCurDir = IntPtr.Zero;          // current directory
      info.bstrEnv = IntPtr.Zero;            // environment variables
      info.bstrMdmRegisteredName = IntPtr.Zero;    // Registry key name (eg "local", "sql debug")      
      info.bstrOptions = IntPtr.Zero;          // msdia80.dll & other params
      info.bstrRemoteMachine = IntPtr.Zero;       // Remote machine to debug
      info.bstrPortName = IntPtr.Zero;          // Port name to use (typically does not make sense)
      info.clsidPortSupplier = Guid.Empty;        // The port supplier CLSID
      info.fSendStdoutToOutputWindow = 1;
      info.grfLaunch = 0;                // launch flags. (eg NoDebug)
      info.hStdError = IntPtr.Zero;             // Std handles
      info.hStdInput = IntPtr.Zero;             // Std handles
      info.hStdOutput = IntPtr.Zero;            // Std handles
      info.dwClsidCount = 1;
      // 16 bytes is the size of one Guid, matching dwClsidCount = 1: the engine CLSID for this IDE
      // version.
      info.pClsidList = Marshal.AllocHGlobal(16);
      System.Runtime.InteropServices.Marshal.StructureToPtr(eeGuid, info.pClsidList, true);              // CLSID's to launch each engine with
      IntPtr pInfo = Marshal.AllocHGlobal((int)info.cbSize);
      System.Runtime.InteropServices.Marshal.StructureToPtr(info, pInfo, true);

      // The session flag is set before launching so that document edits during startup are
      // tracked. Stale errors are removed from every open document.
      hasDebugSession = true;
      foreach (IDocument doc in ServiceManager.Documents) {
        ServiceManager.ErrorList.RemoveErrors(doc.Moniker);
      }

      LastStepKind = debugTarget.InitialStep;
      cursorPosition = debugTarget.StartPoint;
      // An empty start point means a plain start; any other point requests run-to-cursor once the
      // program launches.
      runToCursor = (cursorPosition != Point.Empty);
      anyEngagedDocumentChanged = false;
      unsavedDocuments.Clear();

      // If the HRESULT signals failure, the session is torn down and the exception is rethrown to
      // the caller.
      int lOk = vsDebugger.LaunchDebugTargets(1, pInfo);
      try {
        Marshal.ThrowExceptionForHR(lOk);
      }
      catch (Exception e) {
        Tracer.WriteException(e);
        OnSessionTerminated();
        throw e;
      }
      finally {
        Marshal.FreeBSTR(bssliCmdLine);
        Marshal.FreeBSTR(info.bstrExe);
        Marshal.FreeHGlobal(info.pClsidList);
        Marshal.FreeHGlobal(pInfo);
      }
    }

    /// <summary>
    /// Returns false when a SessionTerminating handler cancels or the user declines the prompt.
    /// With a connected program, it asks that program to terminate and leaves teardown to the
    /// events that follow. Without one, it tears down immediately. It returns true otherwise.
    /// </summary>
    public bool TerminateDebugSession(bool prompt) {
      if (sessionTerminating != null) {
        DebugSessionCancelEventArgs sessionArgs = new DebugSessionCancelEventArgs(debugTarget);
        sessionArgs.InitialMoniker = initialDocumentMoniker;

        sessionTerminating(this, sessionArgs);
        if (sessionArgs.Cancel)
          return false;
      }

      if (prompt && !ServiceManager.Messages.AskQuestion(null, DebuggerSR.TerminateDebug))
        return false;

      if (debugProgram != null) {
        ((IDebugProgram2)debugProgram).Terminate();
      }
      else {
        OnSessionTerminated();
      }

      return true;
    }

    /// <summary>
    /// The flag is set before terminating, so OnSessionTerminated keeps the target and
    /// OnDebugModeExited launches it again.
    /// </summary>
    public void RestartSession() {
      if (!hasDebugSession)
        return;

      restartDebugging = true;
      TerminateDebugSession(false);
    }

    /// <summary>
    /// Synchronized accessors lock on the instance while the delegate is combined or removed.
    /// </summary>
    public event EventHandler<DebugSessionCancelEventArgs> SessionStarting {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { sessionStarting += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { sessionStarting -= value; }
    }

    public event EventHandler<DebugSessionEventArgs> SessionStarted {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { sessionStarted += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { sessionStarted -= value; }
    }

    public event EventHandler<DebugSessionCancelEventArgs> SessionTerminating {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { sessionTerminating += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { sessionTerminating -= value; }
    }

    public event EventHandler<DebugSessionEventArgs> SessionTerminated {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { sessionTerminated += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { sessionTerminated -= value; }
    }

    #endregion

    #region Event Handlers

    #region Debugging

    /// <summary>
    /// Synchronizes the engine, enters break mode and removes any run-to-cursor breakpoint. For a
    /// program exception, it shows the top frame's document in an error message.
    /// </summary>
    private void OnProgramBreak(object sender, DebugProgramEventArgs e) {
      e.DebugProgram.DebugEngine.Synchronize();

      breakMode = true;
      UpdateBreakpoints();

      if (e.BreakReason == BreakReason.ProgramException) {
        if (e.DebugProgram.CallStack != null)
          ServiceManager.Messages.ShowError(null, ((IStackFrame)e.DebugProgram.CallStack[0]).DocumentContext.Document);
      }
    }

    /// <summary>
    /// Logs the start and records the program. If a start point was requested, it turns the target
    /// data into a document and runs to the cursor.
    /// </summary>
    private void OnProgramLaunched(object sender, DebugProgramEventArgs e) {
      ServiceManager.Output.OutputString("Debug",
        String.Format(DebuggerSR.DebugStartedOutput, DateTime.Now), false);

      breakMode = true;
      programLaunched = true;
      debugPrograms.Add(e.DebugProgram);

      if (runToCursor)
        RunToCursor(debugTarget.TargetData as IDebugDocument, cursorPosition);
    }

    /// <summary>
    /// The session ends only when the last recorded program terminates.
    /// </summary>
    private void OnProgramTerminated(object sender, DebugProgramEventArgs e) {
      UpdateBreakpoints();
      debugPrograms.Remove(e.DebugProgram);
      if (debugPrograms.Count == 0)
        OnSessionTerminated();
    }

    private void OnEngineError(object sender, DebugErrorEventArgs e) {
      ServiceManager.Messages.ShowError(null, e.Exception);
    }

    /// <summary>
    /// Ignores events without an exception. With a document, it replaces that document's errors
    /// with a single error at an empty span, writes the message to the Debug pane linked to that
    /// error, and selects the Debug pane. The error list is activated later. Without a document,
    /// the exception goes to a message box.
    /// </summary>
    private void OnInterpreterError(object sender, DebugErrorEventArgs e) {
      if (e.Exception == null)
        return;

      if (e.DebugDocument != null) {
        ServiceManager.ErrorList.RemoveErrors(e.DebugDocument.Moniker);

        IError error = ((IErrorProvider)e.DebugDocument).AddError(ErrorCategory.Error, e.Exception.Message, e.DebugDocument.Moniker, new TextSpan(0,0,0,0));
        ServiceManager.Output.OutputErrorString("Debug", e.Exception.Message, error );

        ServiceManager.Output.ActivePane = "Debug";
        activateErrorList = true;
      }
      else {
        ServiceManager.Messages.ShowError(null, e.Exception);
      }
    }

    /// <summary>
    /// Unhandled exceptions are reported the same way as interpreter errors.
    /// </summary>
    private void OnExeption(object sender, DebugErrorEventArgs e) {
      OnInterpreterError(sender, e);
    }

    /// <summary>
    /// Only during a session, and only for the initial document or a debuggable debug document. It
    /// marks that code has changed and records the moniker once for a later save.
    /// </summary>
    private void OnDocumentChanged(IDocument document) {
      string moniker = document.Moniker;

      if (hasDebugSession) {
        if (moniker == initialDocumentMoniker || (document is IDebugDocument && ((IDebugDocument)document).Debuggable)) {
          anyEngagedDocumentChanged = true;
          if (!unsavedDocuments.Contains(moniker))
            unsavedDocuments.Add(moniker);
        }
      }
    }

    /// <summary>
    /// Skips a close that was already cancelled. Closing the session's initial document while it is
    /// new or virtual asks whether to stop debugging: yes terminates without a second prompt, and
    /// no cancels the close.
    /// </summary>
    private void OnDocumentClosing(IDocument document, ref bool cancelClose) {
      if (cancelClose)
        return;

      if (hasDebugSession && document.Moniker == initialDocumentMoniker) {
        if (document.IsNew || document.Virtual) {
          if (ServiceManager.Messages.AskQuestion(null, DebuggerSR.TerminateDebug))
            TerminateDebugSession(false);
          else
            cancelClose = true;
        }
      }
    }

    private void RegisterCommandHandlers() {
      // Loads the command module by its GUID and registers the execute and update handlers for
      // five debugger commands.
      ICommandTarget target = ServiceManager.Modules.LoadModule(new Guid("B0CDE516-2603-4918-BB43-E00DABDC5F40")) as ICommandTarget;

      target.RegisterCommandHandlers("Run", "Debugger", new CommandHandler(ExecCommand), new CommandHandler(UpdateCommand));
      target.RegisterCommandHandlers("StepInto", "Debugger", new CommandHandler(ExecCommand), new CommandHandler(UpdateCommand));
      target.RegisterCommandHandlers("StepOver", "Debugger", new CommandHandler(ExecCommand), new CommandHandler(UpdateCommand));
      target.RegisterCommandHandlers("StepOut", "Debugger", new CommandHandler(ExecCommand), new CommandHandler(UpdateCommand));
      target.RegisterCommandHandlers("Restart", "Debugger", new CommandHandler(ExecCommand), new CommandHandler(UpdateCommand));
    }

    /// <summary>
    /// Run, StepInto and StepOver are shown during a session and disabled while a restart is
    /// pending. Outside a session they follow the active debug document's CanLaunchDebug. Restart
    /// is enabled only when a program has launched and no restart is pending. Every other case,
    /// StepOut included, ends NotSupported.
    /// </summary>
    private void UpdateCommand(ICommand command, ref CommandStatus status, object instance) {
      status = CommandStatus.Supported;

      if (command.Name == "Run" || command.Name == "StepInto" ||
          command.Name == "StepOver") {

        if (hasDebugSession) {
          command.Visible = true;
          command.Enabled = !restartDebugging;
          return;
        }
        else {
          IDebugDocument debugDocument = ServiceManager.Documents.ActiveDocument as IDebugDocument;
          if (debugDocument != null) {
            command.Visible = true;
            command.Enabled = debugDocument.CanLaunchDebug;
            return;
          }
        }
      }
      else if (command.Name == "Restart") {
        if (hasDebugSession) {
          command.Visible = true;
          command.Enabled = programLaunched && !restartDebugging;
          return;
        }
      }

      status = CommandStatus.NotSupported;
    }

    /// <summary>
    /// Outside a session every command stays NotSupported. Run and step commands act only after
    /// engaged documents have changed. The DebugSaveAndRestart option saves straight away;
    /// otherwise, unless DebugContinueWithoutSaving is set, a dialog asks. Cancel stops, Yes saves,
    /// and any other answer continues.
    /// </summary>
    private void ExecCommand(ICommand command, ref CommandStatus status, object instance) {
      status = CommandStatus.NotSupported;
      if (hasDebugSession) {
        if (command.Name == "Restart") {
          status = CommandStatus.Supported;
          RestartSession();
        }
        else if (command.Name == "Run" || command.Name == "StepInto" || 
                 command.Name == "StepOut" || command.Name == "StepOver") {

          if (anyEngagedDocumentChanged) {
            bool saveChanges = false;

            if ((bool)ServiceManager.Options.GetValue("Debugger", "DebugSaveAndRestart")) {
              saveChanges = true;
            }
            else if (!(bool)ServiceManager.Options.GetValue("Debugger", "DebugContinueWithoutSaving")) {
              CodeChangesForm form = new CodeChangesForm();
              DialogResult result = form.ShowDialog(ServiceManager.Windows.DialogOwner);
              if (result == DialogResult.Cancel)
                return;

              saveChanges = (result == DialogResult.Yes);
            }

            // Saving restarts the session with the edited documents saved first. Continuing clears
            // the change flag, so the question returns only after another edit.
            if (saveChanges) {
              status = CommandStatus.Supported;
              saveChangedDocuments = true;
              RestartSession();
            }
            else {
              anyEngagedDocumentChanged = false;
            }
          }
        }
      }
    }

    #endregion

    #endregion
	}
}
