namespace Devart.Shell.Debugger
{
    /// <summary>What a debugger stack frame tells of itself (IStackFrame.Info).</summary>
    public class FrameInfo
    {
    }
}
