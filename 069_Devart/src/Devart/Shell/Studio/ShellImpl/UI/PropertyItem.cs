/*
 * Wraps an object for display in the property browser's object list. Name and type come from an
 * optional IPropertyBrowserItemAdapter, falling back to the object's type descriptor, its site
 * name or its runtime type. ToString yields the display text with the name in bold markup, and
 * CompareTo orders items by name.
 */
using System;
using System.ComponentModel;
using Devart.Shell.Core.Interfaces.PropertyBrowser;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  #region Internal Types

  #region PropertyItem

  internal class PropertyItem : IComparable
  {
    #region Fields

    private readonly object _obj;
    private bool _visible;
    private readonly string _propertyName;
    private readonly string _propertyValue;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// adapter may be null; the item is then visible and both strings come from the fallbacks. An
    /// adapter that returns null for the name or the type triggers the fallback for just that
    /// value.
    /// </summary>
    public PropertyItem(IPropertyBrowserItemAdapter adapter, object obj)
    {
      _obj = obj;

      ICustomTypeDescriptor cTypeDescriptor = GetCustomTypeDescriptor(obj);
      _propertyName = adapter?.GetItemName(obj);
      if (_propertyName == null)
        _propertyName = GetObjectName(cTypeDescriptor, obj);
      var typeName = adapter?.GetItemType(obj);
      if (typeName == null)
        typeName = GetObjectType(cTypeDescriptor, obj);

      Visible = adapter?.IsVisible(obj) ?? true;
      _propertyValue = MakePropertyFullName(PropertyName, typeName);
    }

    #endregion Constructors

    #region Properties

    public object Object
    {
      get { return _obj; }
    }

    public bool Visible
    {
      get { return _visible; }
      private set { _visible = value; }
    }

    private string PropertyName
    {
      get => _propertyName;
    }

    private string PropertyValue
    {
      get => _propertyValue;
    }

    #endregion Properties

    #region Methods

    public override string ToString()
    {
      return PropertyValue;
    }

    private static string MakePropertyFullName(string name, string typeName)
    {
      // E.g. name "grid1" and type "Grid" give "<b>grid1</b>  Grid", with two spaces after the
      // closing tag.
      return "<b>" + name + "</b>  " + typeName;
    }

    /// <summary>
    /// Prefers the object's own ICustomTypeDescriptor and otherwise asks TypeDescriptor for the
    /// provider registered for it.
    /// </summary>
    private static ICustomTypeDescriptor GetCustomTypeDescriptor(object obj)
    {
      ICustomTypeDescriptor descriptor = obj as ICustomTypeDescriptor;
      if (descriptor == null)
        descriptor = TypeDescriptor.GetProvider(obj)?.GetTypeDescriptor(obj);
      return descriptor;
    }

    /// <summary>
    /// When a descriptor exists, its component name is returned as is; the site name and type name
    /// are used only without one.
    /// </summary>
    private static string GetObjectName(ICustomTypeDescriptor descriptor, object obj)
    {
      if (descriptor != null)
        return descriptor.GetComponentName();

      ISite site = (obj as IComponent)?.Site;
      if (site != null && !string.IsNullOrEmpty(site.Name))
        return site.Name;

      return obj.GetType().Name;
    }

    private static string GetObjectType(ICustomTypeDescriptor descriptor, object obj)
    {
      if (descriptor == null)
        return obj.GetType().FullName;

      return descriptor.GetClassName();
    }

    #endregion Methods

    #region IComparable Members

    /// <summary>
    /// Names are compared with culture-sensitive string.Compare. Anything that is not a
    /// PropertyItem, including null, gets 1 and so sorts before this item.
    /// </summary>
    public int CompareTo(object obj)
    {
      PropertyItem pi = obj as PropertyItem;
      if (pi != null)
        return string.Compare(PropertyName, pi.PropertyName);

      return 1;
    }

    #endregion
  }

  #endregion PropertyItem

  #endregion Internal Types
}
