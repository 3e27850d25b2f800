using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// Named option values handed to a formatting call (for example "QuoteObjectNames" = true for an object's name);
  /// an option not given reads as null.
  /// </summary>
  public class GenericOptions
  {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public GenericOptions(params KeyValuePair<string, object>[] options)
    {
      foreach (KeyValuePair<string, object> option in options)
        values[option.Key] = option.Value;
    }

    public object this[string name]
    {
      get
      {
        object value;
        return values.TryGetValue(name, out value) ? value : null;
      }
    }
  }
}
