using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The long description of an option, a key of a resource class.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public class FullDescriptionAttribute : Attribute
  {
    public FullDescriptionAttribute(Type resource, string name)
    {
      Resource = resource;
      Name = name;
    }

    public Type Resource { get; private set; }

    public string Name { get; private set; }

    public string Description
    {
      get { return StringResourceAttribute.GetValue(Resource, Name); }
    }
  }
}
