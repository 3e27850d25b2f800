namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's ICallStackManager, as its callers use it.
    /// </summary>
    public interface ICallStackManager
    {
        /// <summary>The frame the paused debugger shows (null while it runs).</summary>
        Devart.Shell.Debugger.IStackFrame CurrentFrame { get; set; }

        /// <summary>The paused session's frames, the top frame first (078's DebuggerServiceWrapper picks the host's current one from it).</summary>
        System.Collections.Generic.IList<Devart.Shell.Debugger.IStackFrame> CallStack { get; }
    }
}
