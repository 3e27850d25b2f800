using System;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A database scoped configuration option: its value for the primary, and for secondaries (FOR SECONDARY),
  /// where PRIMARY means the primary's value.
  /// </summary>
  public class ScopedOption<T>
  {
    public T Value { get; set; }

    public T PrimaryValue { get { return Value; } set { Value = value; } }

    public T SecondaryValue { get; set; }

    public bool SecondaryIsPrimary { get; set; }

    /// <summary>Sets the primary's value, or with <paramref name="forSecondary"/> the secondaries' (PRIMARY: the primary's).</summary>
    public void ParseScopedOption(string value, Func<string, T> parse, bool forSecondary)
    {
      if (!forSecondary)
        Value = parse(value);
      else if (string.Equals(value, "primary", StringComparison.OrdinalIgnoreCase))
        SecondaryIsPrimary = true;
      else
      {
        SecondaryIsPrimary = false;
        SecondaryValue = parse(value);
      }
    }
  }
}
