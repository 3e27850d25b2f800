using System;
using System.Collections.Generic;

namespace Devart.Licensing
{
  /// <summary>
  /// The content of a trial key file: its kind, the product (component category) it is for, its
  /// version, and numbered values (4: registration date, 5: expiry date).
  /// </summary>
  internal sealed class LicensePayload
  {
    private readonly bool standard;

    private readonly Guid productId;

    private readonly int version;

    private readonly Dictionary<int, object> values;

    public LicensePayload(bool standard, Guid productId, int version, IDictionary<int, object> values)
    {
      this.standard = standard;
      this.productId = productId;
      this.version = version;
      this.values = new Dictionary<int, object>(values);
    }

    public bool IsStandard()
    {
      return standard;
    }

    public Guid GetProductId()
    {
      return productId;
    }

    public int GetVersion()
    {
      return version;
    }

    public bool HasKey(int key)
    {
      return values.ContainsKey(key);
    }

    public T GetValue<T>(int key)
    {
      object value;
      if (!values.TryGetValue(key, out value))
        throw new KeyNotFoundException(key.ToString());
      return (T)value;
    }
  }
}
