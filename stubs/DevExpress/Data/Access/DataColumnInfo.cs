// Stand-in for DevExpress.Data.Access.DataColumnInfo: one column of a data source as its property descriptor tells it
// (name, caption, type), from which the filter control makes its column list.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Data.Access
{
  public class DataColumnInfo
  {
    public DataColumnInfo(PropertyDescriptor descriptor) { PropertyDescriptor = descriptor; }

    public PropertyDescriptor PropertyDescriptor { get; private set; }

    public string Name { get { return PropertyDescriptor.Name; } }

    public string Caption { get { return string.IsNullOrEmpty(PropertyDescriptor.DisplayName) ? Name : PropertyDescriptor.DisplayName; } }

    public Type Type { get { return PropertyDescriptor.PropertyType; } }

    /// <summary>The columns of a data source: a typed list's or a list's item properties, else the object's own.</summary>
    public static List<DataColumnInfo> GetColumns(object dataSource)
    {
      var result = new List<DataColumnInfo>();
      if (dataSource == null)
        return result;
      PropertyDescriptorCollection properties = dataSource is ITypedList
        ? ((ITypedList)dataSource).GetItemProperties(null)
        : dataSource is IListSource ? GetColumnsOfList(((IListSource)dataSource).GetList()) : TypeDescriptor.GetProperties(dataSource);
      foreach (PropertyDescriptor descriptor in properties)
        if (descriptor.IsBrowsable)
          result.Add(new DataColumnInfo(descriptor));
      return result;
    }

    private static PropertyDescriptorCollection GetColumnsOfList(System.Collections.IList list)
    {
      var typed = list as ITypedList;
      return typed != null ? typed.GetItemProperties(null) : TypeDescriptor.GetProperties(list);
    }
  }
}
