using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// The data a database document factory gives a new document: the provider it serves, and any
  /// other named value that is set on it ("Provider" reads and writes the provider's id).
  /// </summary>
  public class BaseDocData : IPropertyProvider
  {
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    public Guid Provider { get; set; }

    public bool IsPropertySupported(string propertyName)
    {
      return propertyName == "Provider" || properties.ContainsKey(propertyName);
    }

    public object GetProperty(string propertyName)
    {
      if (propertyName == "Provider")
        return Provider;
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public void SetProperty(string propertyName, object value)
    {
      if (propertyName == "Provider")
        Provider = (Guid)value;
      else
        properties[propertyName] = value;
    }
  }
}
