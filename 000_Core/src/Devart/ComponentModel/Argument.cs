using System;

namespace Devart.ComponentModel
{
  /// <summary>Checks of method arguments that throw the standard argument exceptions and hand the checked value back.</summary>
  public static class Argument
  {
    /// <summary>Throws ArgumentNullException naming the parameter when the value is null; else answers the value.</summary>
    public static T VerifyNotNull<T>(T value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
      return value;
    }

    /// <summary>Throws ArgumentNullException for null and ArgumentException for an empty string; else answers the value.</summary>
    public static string VerifyNotNullOrEmpty(string value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
      if (value.Length == 0)
        throw new ArgumentException("The value must not be empty.", name);
      return value;
    }
  }
}
