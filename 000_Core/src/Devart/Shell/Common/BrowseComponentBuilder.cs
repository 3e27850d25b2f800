using System;
using System.ComponentModel;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Makes the component that the property browser shows for an object: the object's own properties, under a
  /// class name (the object's kind) and a component name.
  /// </summary>
  public static class BrowseComponentBuilder
  {
    public static IComponent GetBrowseComponent(string className, object instance, string name)
    {
      return new BrowseComponent(className, instance, name);
    }

    /// <summary>The browse component of an object; readOnly shows its properties without letting them change.</summary>
    public static IComponent GetBrowseComponent(string className, object instance, string name, bool readOnly)
    {
      return new BrowseComponent(className, instance, name, readOnly);
    }

    private sealed class BrowseComponent : Component, ICustomTypeDescriptor
    {
      private readonly string className;
      private readonly object instance;
      private readonly string name;
      private readonly bool readOnly;

      public BrowseComponent(string className, object instance, string name, bool readOnly = false)
      {
        this.className = className;
        this.instance = instance;
        this.name = name;
        this.readOnly = readOnly;
      }

      public AttributeCollection GetAttributes()
      {
        AttributeCollection attributes = TypeDescriptor.GetAttributes(instance, true);
        return readOnly ? AttributeCollection.FromExisting(attributes, ReadOnlyAttribute.Yes) : attributes;
      }
      public string GetClassName() { return className; }
      public string GetComponentName() { return name; }
      public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(instance, true); }
      public EventDescriptor GetDefaultEvent() { return null; }
      public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(instance, true); }
      public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(instance, editorBaseType, true); }
      public EventDescriptorCollection GetEvents() { return EventDescriptorCollection.Empty; }
      public EventDescriptorCollection GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
      public PropertyDescriptorCollection GetProperties() { return TypeDescriptor.GetProperties(instance, true); }
      public PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return TypeDescriptor.GetProperties(instance, attributes, true); }
      public object GetPropertyOwner(PropertyDescriptor pd) { return instance; }
    }
  }
}
