using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Devart.Shell.Common.OptionGroup
{
  /// <summary>
  /// What an option group's type tells of its options: the public members marked [Persistent]
  /// (by name in MemberInfoTable), and the controller named by [OptionGroupController].
  /// </summary>
  public class OptionGroupInfo
  {
    private readonly List<OptionInfo> options = new List<OptionInfo>();
    private readonly Hashtable memberInfoTable = new Hashtable();

    private OptionGroupInfo(Type type)
    {
      foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
      {
        if ((member is PropertyInfo || member is FieldInfo) && member.IsDefined(typeof(PersistentAttribute), true))
        {
          OptionInfo info = new OptionInfo(member);
          options.Add(info);
          memberInfoTable[info.Id] = info;
        }
      }
      OptionGroupControllerAttribute attribute = (OptionGroupControllerAttribute)Attribute.GetCustomAttribute(type, typeof(OptionGroupControllerAttribute), true);
      if (attribute != null)
        Controller = Activator.CreateInstance(attribute.ControllerType) as IOptionGroupController;
    }

    public static OptionGroupInfo FromType(Type type)
    {
      return new OptionGroupInfo(type);
    }

    public IList<OptionInfo> Options
    {
      get { return options; }
    }

    public Hashtable MemberInfoTable
    {
      get { return memberInfoTable; }
    }

    public IOptionGroupController Controller { get; private set; }

    /// <summary>The options of first's type whose values in first and second the comparer finds different.</summary>
    public static IList<OptionInfo> GetDifferentOptions<T>(T first, T second, Devart.Shell.Common.Comparer.BaseOptionsGroupComparer<T> comparer)
    {
      List<OptionInfo> different = new List<OptionInfo>();
      foreach (OptionInfo option in FromType(first.GetType()).Options)
        if (!comparer.AreEqual(option, first, second))
          different.Add(option);
      return different;
    }
  }
}
