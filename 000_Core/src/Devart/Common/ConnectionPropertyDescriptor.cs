using System;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
  /// <summary>
  /// A connection string builder's property as its property grid shows it (the DB2 builder's
  /// User ID, Password and Integrated Security): the value goes through the builder's property;
  /// changing the integrated security one refreshes the grid, since it decides whether the user and
  /// password count.
  /// </summary>
  internal class ConnectionPropertyDescriptor : PropertyDescriptor
  {
    private readonly Type componentType;
    private readonly Type propertyType;
    private readonly bool isReadOnly;
    private bool integratedSecurity;

    public ConnectionPropertyDescriptor(string name, Type componentType, Type propertyType, bool isReadOnly, Attribute[] attributes)
      : base(name, attributes)
    {
      this.componentType = componentType;
      this.propertyType = propertyType;
      this.isReadOnly = isReadOnly;
    }

    public void SetIntegratedSecurity(bool value)
    {
      integratedSecurity = value;
    }

    private PropertyInfo Property
    {
      get { return componentType.GetProperty(Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }
    }

    public override Type ComponentType { get { return componentType; } }
    public override Type PropertyType { get { return propertyType; } }
    public override bool IsReadOnly { get { return isReadOnly; } }
    public override bool CanResetValue(object component) { return !isReadOnly; }
    public override bool ShouldSerializeValue(object component) { return true; }
    public override object GetValue(object component) { return Property.GetValue(component, null); }

    public override void SetValue(object component, object value)
    {
      Property.SetValue(component, value, null);
      OnValueChanged(component, EventArgs.Empty);
      if (integratedSecurity)
        TypeDescriptor.Refresh(component);
    }

    public override void ResetValue(object component)
    {
      ((System.Data.Common.DbConnectionStringBuilder)component).Remove(DisplayName);
    }
  }
}
