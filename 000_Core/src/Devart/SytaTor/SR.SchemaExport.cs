namespace Devart.SytaTor
{
  /// <summary>
  /// The schema export option group's strings (013), which no resource file holds: each answers its own key.
  /// </summary>
  internal static partial class SR
  {
    public static string SchemaExport_ScriptDMLTriggers
    {
      get { return "SchemaExport_ScriptDMLTriggers"; }
    }

    public static string SchemaExport_ScriptDMLTriggersDescription
    {
      get { return "SchemaExport_ScriptDMLTriggersDescription"; }
    }
  }
}
