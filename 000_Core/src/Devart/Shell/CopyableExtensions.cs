using System;
using System.Reflection;

namespace Devart.Shell
{
  public static class CopyableExtensions
  {
    /// <summary>
    /// Copies every instance field of the source, those of its base classes too, onto the
    /// destination, which must be of the source's type or derive from it (a shallow copy).
    /// </summary>
    public static void MemberwiseCopy(this object source, object destination)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (destination == null)
        throw new ArgumentNullException("destination");
      if (!source.GetType().IsInstanceOfType(destination))
        throw new ArgumentException("The destination is not of the source's type.", "destination");
      for (Type type = source.GetType(); type != null; type = type.BaseType)
      {
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          field.SetValue(destination, field.GetValue(source));
      }
    }
  }
}
