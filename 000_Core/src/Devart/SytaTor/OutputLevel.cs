namespace Devart.SytaTor
{
  public enum OutputLevel
  {
    None,
    Errors,
    Warnings,
    Normal,
    Diagnostic,
    OutputKindCount
  }
}
