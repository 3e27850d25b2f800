/// <summary>
/// The part of 078's DebuggerServiceWrapper that no file held: it hooks the host's debugger events
/// (the current stack frame) while a session it started runs.
/// </summary>
internal partial class DebuggerServiceWrapper
{
  private void SubscribeDteEvents(bool subscribe)
  {
    // A session the wrapper did not start has no events object to unhook.
    if (dbgEvents == null)
      return;

    if (subscribe)
      dbgEvents.OnContextChanged += dbgEvents_OnContextChanged;
    else
      dbgEvents.OnContextChanged -= dbgEvents_OnContextChanged;
  }
}
