namespace RP
{
  /// <summary>
  /// A user settings entry named in an error: its category and the controller that handles it.
  /// </summary>
  internal sealed class SettingsErrorEntry
  {
    public string Category;

    public string Controller;
  }
}
