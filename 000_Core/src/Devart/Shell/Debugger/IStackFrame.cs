namespace Devart.Shell.Debugger
{
    /// <summary>
    /// The code completion engine's IStackFrame, as its callers use it.
    /// </summary>
    public interface IStackFrame
    {
    }
}
