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

    private sealed class BrowseComponent : Component, ICustomTypeDescriptor
    {
      private readonly string className;
      private readonly object instance;
      private readonly string name;

      public BrowseComponent(string className, object instance, string name)
      {
        this.className = className;
        this.instance = instance;
        this.name = name;
      }

      public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(instance, true); }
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
