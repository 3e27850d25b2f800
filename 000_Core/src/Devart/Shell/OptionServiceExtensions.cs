using System;
using System.Globalization;

namespace Devart.Shell
{
  /// <summary>Typed reads of option values (ServiceManager.Options.GetValue&lt;bool&gt;("Text", "BracketMatching")).</summary>
  public static class OptionServiceExtensions
  {
    /// <summary>The option's value as <typeparamref name="T"/>: the default of T when unset, else the value converted.</summary>
    public static T GetValue<T>(this IOptionService service, string groupId, string optionName)
    {
      if (service == null)
        throw new ArgumentNullException("service");
      object value = service.GetValue(groupId, optionName);
      if (value == null)
        return default(T);
      if (value is T)
        return (T)value;
      Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
      if (type.IsEnum)
        return (T)(value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value));
      return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
  }
}
