// Stand-in for DevExpress.Utils.Controls.BaseOptions: a set of a control's options, copied from another set.
using System.Reflection;

namespace DevExpress.Utils.Controls
{
  public class BaseOptions
  {
    /// <summary>Takes the values of the options (the public settable properties) that source holds too.</summary>
    public virtual void Assign(BaseOptions source)
    {
      if (source == null)
        return;
      foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        if (!property.CanWrite || !property.CanRead || property.GetIndexParameters().Length > 0)
          continue;
        PropertyInfo sourceProperty = source.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
        if (sourceProperty != null && sourceProperty.CanRead && property.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
          property.SetValue(this, sourceProperty.GetValue(source, null), null);
      }
    }
  }
}
