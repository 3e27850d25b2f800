namespace Devart.Shell
{
  /// <summary>
  /// The kind of a product build: pre-release stages and released editions.
  /// </summary>
  public enum BuildType
  {
    Release,
    Final,
    Retail,
    Debug,
    PreAlpha,
    Alpha,
    Beta,
    Standard,
    Professional,
    Community,
    Lite
  }
}
