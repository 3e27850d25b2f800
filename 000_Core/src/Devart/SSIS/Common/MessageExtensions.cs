namespace Devart.SSIS.Common
{
  /// <summary>The destination's messages with their values put in (ComponentHelperBase.FormatMessage in the form the callers write).</summary>
  internal static class MessageExtensions
  {
    public static string Localize(this string message, params object[] args)
    {
      return ComponentHelperBase.FormatMessage(message, args);
    }
  }
}
