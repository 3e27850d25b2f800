using System;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
  /// <summary>
  /// A connection string builder's property as a designer sees it, with its own read-only flag: it reads and writes
  /// the builder's property of the same name; a connection string property is told apart for the designers.
  /// </summary>
  internal sealed class PropertyDescriptorOverride : PropertyDescriptor
  {
    private readonly Type componentType;
    private readonly Type propertyType;
    private readonly bool isReadOnly;
    private bool isConnectionStringProperty;

    public PropertyDescriptorOverride(string name, Type componentType, Type propertyType, bool isReadOnly, Attribute[] attributes)
      : base(name, attributes)
    {
      this.componentType = componentType;
      this.propertyType = propertyType;
      this.isReadOnly = isReadOnly;
    }

    public void SetIsConnectionStringProperty(bool value)
    {
      isConnectionStringProperty = value;
    }

    public bool IsConnectionStringProperty
    {
      get { return isConnectionStringProperty; }
    }

    private PropertyInfo Property
    {
      get { return componentType.GetProperty(Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }
    }

    public override Type ComponentType { get { return componentType; } }
    public override bool IsReadOnly { get { return isReadOnly; } }
    public override Type PropertyType { get { return propertyType; } }
    public override bool CanResetValue(object component) { return !isReadOnly; }
    public override object GetValue(object component) { return Property.GetValue(component, null); }
    public override void ResetValue(object component) { SetValue(component, propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null); }
    public override void SetValue(object component, object value) { Property.SetValue(component, value, null); OnValueChanged(component, EventArgs.Empty); }
    public override bool ShouldSerializeValue(object component) { return false; }
  }
}
