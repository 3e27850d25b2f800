using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// The values a model holds beside its own members, by a key of the model's kind (the test manager keeps a
  /// database's framework versions there); an absent key reads as the type's default.
  /// </summary>
  public class DbObjectModelProperties
  {
    private readonly Dictionary<byte, object> values = new Dictionary<byte, object>();

    public T GetProperty<T>(byte key)
    {
      return values.TryGetValue(key, out object value) ? (T)value : default(T);
    }

    public void SetProperty<T>(byte key, T value)
    {
      values[key] = value;
    }
  }
}
