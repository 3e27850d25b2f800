using System;
using System.ComponentModel;
using Devart.Shell.Core.Interfaces.PropertyBrowser;

namespace Devart.Shell
{
  /// <summary>
  /// An object the property browser offers in its object list: shown as its name in bold and its
  /// type name, both from the selection's adapter where it gives them, else from the object's type
  /// descriptor, site or type. Sorted by name.
  /// </summary>
  public class PropertyBrowserTarget : IComparable
  {
    private readonly object target;
    private readonly string name;
    private readonly string displayText;

    public PropertyBrowserTarget(IPropertyBrowserItemAdapter itemAdapter, object target)
    {
      this.target = target;
      ICustomTypeDescriptor descriptor = GetTypeDescriptor(target);
      name = itemAdapter != null ? itemAdapter.GetItemName(target) : null;
      if (name == null)
        name = GetName(descriptor, target);
      string typeName = itemAdapter != null ? itemAdapter.GetItemType(target) : null;
      if (typeName == null)
        typeName = GetTypeName(descriptor, target);
      Visible = itemAdapter == null || itemAdapter.IsVisible(target);
      displayText = "<b>" + name + "</b>  " + typeName;
    }

    /// <summary>False when the adapter hides the object from the list.</summary>
    public bool Visible { get; private set; }

    /// <summary>The object to put in the property grid.</summary>
    public object GetBox()
    {
      return target;
    }

    public int CompareTo(object obj)
    {
      PropertyBrowserTarget other = obj as PropertyBrowserTarget;
      if (other == null)
        return 1;
      return string.Compare(name, other.name, StringComparison.CurrentCulture);
    }

    public override string ToString()
    {
      return displayText;
    }

    private static ICustomTypeDescriptor GetTypeDescriptor(object obj)
    {
      ICustomTypeDescriptor descriptor = obj as ICustomTypeDescriptor;
      if (descriptor == null && obj != null)
      {
        TypeDescriptionProvider provider = TypeDescriptor.GetProvider(obj);
        if (provider != null)
          descriptor = provider.GetTypeDescriptor(obj);
      }
      return descriptor;
    }

    private static string GetName(ICustomTypeDescriptor descriptor, object obj)
    {
      string result = descriptor != null ? descriptor.GetComponentName() : null;
      if (result != null)
        return result;
      IComponent component = obj as IComponent;
      if (component != null && component.Site != null && !string.IsNullOrEmpty(component.Site.Name))
        return component.Site.Name;
      return obj != null ? obj.GetType().Name : string.Empty;
    }

    private static string GetTypeName(ICustomTypeDescriptor descriptor, object obj)
    {
      string result = descriptor != null ? descriptor.GetClassName() : null;
      if (result != null)
        return result;
      return obj != null ? obj.GetType().FullName : string.Empty;
    }
  }
}
