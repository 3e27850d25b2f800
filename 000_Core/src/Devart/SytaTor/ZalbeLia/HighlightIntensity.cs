using System;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// How strongly a highlighted span stands out.
  /// </summary>
  public enum HighlightIntensity
  {
    None,
    Weak,
    Low,
    Medium,
    MediumSelected,
    High,
    Strong,
    Bold,
    Full,
    Opaque,
    Primary,
    Secondary
  }
}
