using System;

namespace Devart.Shell.Common.OptionGroup
{
  /// <summary>
  /// Names the controller that gives an option group's texts and editing rules.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
  public sealed class OptionGroupControllerAttribute : Attribute
  {
    public OptionGroupControllerAttribute(Type controllerType)
    {
      ControllerType = controllerType;
    }

    public Type ControllerType { get; private set; }
  }
}
