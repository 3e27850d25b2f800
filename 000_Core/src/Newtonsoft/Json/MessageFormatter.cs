using System;
using System.Globalization;

namespace Newtonsoft.Json
{
  /// <summary>
  /// Formats a JSON error message with where it happened (JsonFormattedException.FormatError):
  /// the message as one sentence, then the path, then the line and position when the source
  /// knows them (IJsonSerializable: CanSerialize() tells whether it has them, Priority is the
  /// line and Order the position).
  /// </summary>
  internal static class MessageFormatter
  {
    public static string Format(IJsonSerializable source, string path, string message)
    {
      message = (message ?? string.Empty).Trim();
      if (message.Length > 0 && !message.EndsWith(".", StringComparison.Ordinal))
        message += ".";
      if (message.Length > 0)
        message += " ";
      message += string.Format(CultureInfo.InvariantCulture, "Path '{0}'", path);
      if (source != null && source.CanSerialize())
        message += string.Format(CultureInfo.InvariantCulture, ", line {0}, position {1}", source.Priority, source.Order);
      return message + ".";
    }
  }
}
