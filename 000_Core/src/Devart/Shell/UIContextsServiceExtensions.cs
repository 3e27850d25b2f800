namespace Devart.Shell
{
  /// <summary>
  /// The name under which the modules' registrations (077 TextEditorUI, 004 CommandBarRegistration)
  /// bind a command bar to a UI context: the service's SetCommandBarAutoVisibility, which shows the
  /// bar while the context is active and hides it otherwise.
  /// </summary>
  public static class UIContextsServiceExtensions
  {
    public static void BindCommandBar(this IUIContextsService service, string commandBarName, string contextName)
    {
      service.SetCommandBarAutoVisibility(commandBarName, contextName);
    }
  }
}
