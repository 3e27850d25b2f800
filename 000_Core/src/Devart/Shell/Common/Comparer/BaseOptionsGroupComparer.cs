using System.Collections;
using System.Reflection;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell.Common.Comparer
{
  /// <summary>
  /// Compares one option (a [Persistent] property or field) of two option groups: values that are equal, or lists
  /// whose items are equal one by one, are the same.
  /// </summary>
  public class BaseOptionsGroupComparer<T>
  {
    public virtual bool AreEqual(OptionInfo option, T first, T second)
    {
      return ValuesEqual(GetValue(option, first), GetValue(option, second));
    }

    protected static object GetValue(OptionInfo option, T group)
    {
      PropertyInfo property = option.MemberInfo as PropertyInfo;
      if (property != null)
        return property.GetValue(group, null);
      return ((FieldInfo)option.MemberInfo).GetValue(group);
    }

    protected virtual bool ValuesEqual(object first, object second)
    {
      IEnumerable firstList = first as IEnumerable;
      IEnumerable secondList = second as IEnumerable;
      if (firstList == null || secondList == null || first is string)
        return Equals(first, second);
      IEnumerator a = firstList.GetEnumerator(), b = secondList.GetEnumerator();
      while (true)
      {
        bool hasA = a.MoveNext(), hasB = b.MoveNext();
        if (hasA != hasB)
          return false;
        if (!hasA)
          return true;
        if (!ValuesEqual(a.Current, b.Current))
          return false;
      }
    }
  }
}
