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

    /// <summary>
    /// The browse component of an object together with a second one (a connection and its provider's connection
    /// object): the object's properties, then those of the second object that the first does not have.
    /// </summary>
    public static IComponent GetBrowseComponent(string className, object instance, string name, object secondInstance, bool readOnly)
    {
      return secondInstance == null ? new BrowseComponent(className, instance, name, readOnly) : new BrowseComponent(className, instance, name, readOnly, secondInstance);
    }

    private sealed class BrowseComponent : Component, ICustomTypeDescriptor
    {
      private readonly string className;
      private readonly object instance;
      private readonly string name;
      private readonly bool readOnly;
      private readonly object secondInstance;

      public BrowseComponent(string className, object instance, string name, bool readOnly = false, object secondInstance = null)
      {
        this.className = className;
        this.instance = instance;
        this.name = name;
        this.readOnly = readOnly;
        this.secondInstance = secondInstance;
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
      public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }

      public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
      {
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(instance, attributes, true);
        if (secondInstance == null)
          return properties;
        PropertyDescriptorCollection merged = new PropertyDescriptorCollection(null);
        foreach (PropertyDescriptor property in properties)
          merged.Add(property);
        foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(secondInstance, attributes, true))
          if (properties.Find(property.Name, false) == null)
            merged.Add(property);
        return merged;
      }

      public object GetPropertyOwner(PropertyDescriptor pd)
      {
        return pd == null || secondInstance == null || pd.ComponentType.IsInstanceOfType(instance) ? instance : secondInstance;
      }
    }
  }
}
