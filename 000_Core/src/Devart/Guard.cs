using System;
using System.Globalization;

namespace Devart
{
  /// <summary>
  /// Checks of method arguments that throw the framework's argument exceptions.
  /// </summary>
  public static class Guard
  {
    /// <summary>
    /// Throws for null; else answers the value, so that the check can stand in an expression.
    /// </summary>
    public static T ArgumentNotNull<T>(this T argumentValue, string argumentName)
    {
      if (argumentValue == null)
      {
        throw new ArgumentNullException(argumentName);
      }
      return argumentValue;
    }

    public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName)
    {
      if (argumentValue == null)
      {
        throw new ArgumentNullException(argumentName);
      }
      if (argumentValue.Length == 0)
      {
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The argument '{0}' is an empty string.", argumentName), argumentName);
      }
    }

    public static void ArgumentNotNegative(int argumentValue, string argumentName)
    {
      if (argumentValue < 0)
      {
        throw new ArgumentOutOfRangeException(argumentName, argumentValue, "The value must not be negative.");
      }
    }

    /// <summary>
    /// Throws unless the value is a T.
    /// </summary>
    public static void CheckObjectType<T>(object value)
    {
      CheckObjectType(typeof(T), value);
    }

    public static void CheckObjectType(Type type, object value)
    {
      if (value == null)
      {
        throw new ArgumentNullException("value");
      }
      if (!type.IsInstanceOfType(value))
      {
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "An object of type '{0}' is expected, not '{1}'.", type.FullName, value.GetType().FullName), "value");
      }
    }
  }
}
