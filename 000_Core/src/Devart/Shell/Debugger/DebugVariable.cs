namespace Devart.Shell.Debugger
{
  /// <summary>A variable of the debugged program as IDebuggerService.GetVariable finds it in a stack frame: its value as text.</summary>
  public class DebugVariable
  {
    public DebugVariable(string value)
    {
      Value = value;
    }

    public string Value { get; private set; }
  }
}
