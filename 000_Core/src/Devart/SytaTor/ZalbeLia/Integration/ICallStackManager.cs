namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's ICallStackManager, as its callers use it.
    /// </summary>
    public interface ICallStackManager
    {
        /// <summary>The frame the paused debugger shows (null while it runs).</summary>
        Devart.Shell.Debugger.IStackFrame CurrentFrame { get; }
    }
}
