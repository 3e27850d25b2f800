using System;

namespace Devart.Shell.Analytics
{
  /// <summary>
  /// The other half of 070_Devart/src/Devart/Shell/Analytics/AnalyticsService.cs: the exceptions
  /// met, sent as events.
  /// </summary>
  internal sealed partial class AnalyticsService
  {
    /// <summary>
    /// Sends an "Exception" event with the exception's type, message and text, followed by the
    /// public properties of <paramref name="data"/>.
    /// </summary>
    public void Track(Exception exception, object data = null)
    {
      DictionaryBuilder builder = new DictionaryBuilder();
      if (exception != null)
        builder.Build(new { ExceptionType = exception.GetType().FullName, exception.Message, Exception = exception.ToString() });
      builder.Build(data);
      Track("Exception", builder);
    }
  }
}
