using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Devart.Shell.Debugger;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// The debugger that 078's DebuggerServiceWrapper forwards to inside the host: the shell's debugger
  /// service with the members and events the wrapper hands on. No file of the tree implements it;
  /// the host's debugger registers it.
  /// </summary>
  [Guid("5B1C7E32-3D0A-4C6E-9F41-7A2E8D0C6B19")]
  public interface IVsDebuggerService : IDebuggerService
  {
    event EventHandler<DebugStartingEventArgs> Starting;
    event EventHandler<DebugEventArgs> Resuming;
    event EventHandler<DebugCancelEventArgs> Terminating;
    event EventHandler BeforeTerminate;
    event EventHandler<EventArgs<DebugVariable>> VariableChanged;

    IDebugContext DebugContext { get; }

    void Continue(StepKind stepKind);
    void CauseBreak();
    void Restart();
    IEnumerable<DebugVariable> GetVariables(IStackFrame frame);
    void SetVariable(DebugVariable variable, IStackFrame frame, string newValue);
    Point ValidateBreakpointPosition(Point position, string documentMoniker);
    IDebuggerInfo GetDebuggerInfo(Guid debuggerId);
    void Unload();
  }
}
