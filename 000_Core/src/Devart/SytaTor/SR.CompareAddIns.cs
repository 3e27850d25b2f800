namespace Devart.SytaTor
{
  /// <summary>
  /// The compare add-ins' strings (029, 030), which no resource file holds: each answers its own key.
  /// </summary>
  internal static partial class SR
  {
    public static string RestrictedFunctionalityMessage
    {
      get { return "RestrictedFunctionalityMessage"; }
    }
  }
}
