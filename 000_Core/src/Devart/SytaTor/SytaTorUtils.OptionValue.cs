using Devart.Shell;

namespace Devart.SytaTor
{
  public static partial class SytaTorUtils
  {
    /// <summary>The option's value in the group, or <paramref name="defaultValue"/> where the group has no such option.</summary>
    public static T GetOptionValue<T>(IOptionGroup group, string optionName, T defaultValue = default(T))
    {
      return group != null && group.IsOptionSupported(optionName) ? group.GetValue<T>(optionName) : defaultValue;
    }
  }
}
