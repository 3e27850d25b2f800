using System.ComponentModel;
using System.Reflection;

namespace Devart.Shell.Common.OptionGroup
{
  /// <summary>
  /// One option of a group: its member, its id (the member's name) and the text shown for it
  /// ([DisplayName], else the id).
  /// </summary>
  public class OptionInfo
  {
    public OptionInfo(MemberInfo member)
    {
      MemberInfo = member;
    }

    public MemberInfo MemberInfo { get; private set; }

    public string Id
    {
      get { return MemberInfo.Name; }
    }

    public string DisplayText
    {
      get
      {
        DisplayNameAttribute attribute = (DisplayNameAttribute)System.Attribute.GetCustomAttribute(MemberInfo, typeof(DisplayNameAttribute), true);
        return attribute != null && !string.IsNullOrEmpty(attribute.DisplayName) ? attribute.DisplayName : Id;
      }
    }
  }
}
