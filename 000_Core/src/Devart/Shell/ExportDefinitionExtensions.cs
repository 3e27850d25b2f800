namespace Devart.Shell
{
  /// <summary>Helpers for the exports listed by the MEF service.</summary>
  public static class ExportDefinitionExtensions
  {
    /// <summary>Whether the export has a metadata value of that name.</summary>
    public static bool ContainsProperty(this IExportDefinition exportDefinition, string name)
    {
      return exportDefinition.Properties != null && exportDefinition.Properties.ContainsKey(name);
    }
  }
}
