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
  }
}
