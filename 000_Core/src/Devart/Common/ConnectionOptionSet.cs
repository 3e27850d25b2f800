using System;
using System.Collections.Generic;

namespace Devart.Common
{
  /// <summary>
  /// A group of a connection's settings (SSH, SSL, proxy, HTTP tunnel) kept under their
  /// connection string keys. A value set on it is reported to the handlers by its key, so the
  /// connection that hands the group out writes it into its connection string; the group counts
  /// as assigned once a value was set.
  /// </summary>
  internal abstract class ConnectionOptionSet
  {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    private bool assigned;
    private Action<string, object> changed;

    protected T Get<T>(string key, T defaultValue)
    {
      object value;
      return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
    }

    protected void Init(string key, object value)
    {
      values[key] = value;
    }

    /// <summary>Sets a value by its connection string key and tells the handlers.</summary>
    public void Set(string key, object value)
    {
      values[key] = value;
      assigned = true;
      Action<string, object> handler = changed;
      if (handler != null)
        handler(key, value);
    }

    public bool IsAssigned()
    {
      return assigned;
    }

    protected void AddHandler(Delegate handler)
    {
      changed += (Action<string, object>)Delegate.CreateDelegate(typeof(Action<string, object>), handler.Target, handler.Method);
    }

    protected void RemoveHandler(Delegate handler)
    {
      Action<string, object> current = changed;
      if (current == null)
        return;
      foreach (Delegate d in current.GetInvocationList())
      {
        if (d.Target == handler.Target && d.Method == handler.Method)
        {
          changed -= (Action<string, object>)d;
          return;
        }
      }
    }
  }
}
