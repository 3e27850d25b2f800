using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace Devart.Shell
{
  /// <summary>
  /// An object storage on a registry key: the values of a node are the key's values, its child nodes are subkeys.
  /// Byte arrays, numbers (as DWORD) and string lists keep their registry kinds; other values are stored as invariant text.
  /// </summary>
  public class RegistryStorage : IObjectStorage
  {
    private readonly Stack<RegistryKey> openedKeys = new Stack<RegistryKey>();
    private RegistryKey registryKey;

    public RegistryStorage(RegistryKey rootKey)
    {
      if (rootKey == null)
        throw new ArgumentNullException("rootKey");
      registryKey = rootKey;
    }

    /// <summary>The storage on the subkey of the path under the root key (created when missing).</summary>
    public RegistryStorage(RegistryKey rootKey, string path)
      : this(string.IsNullOrEmpty(path) ? rootKey : rootKey.CreateSubKey(path))
    {
    }

    /// <summary>The key of the current node.</summary>
    protected RegistryKey RegistryKey
    {
      get { return registryKey; }
    }

    public object this[string name]
    {
      get { return registryKey.GetValue(name); }
      set
      {
        if (value == null)
          registryKey.DeleteValue(name, false);
        else if (value is byte[] || value is string[] || value is string)
          registryKey.SetValue(name, value);
        else if (value is int)
          registryKey.SetValue(name, value, RegistryValueKind.DWord);
        else
          registryKey.SetValue(name, Convert.ToString(value, CultureInfo.InvariantCulture));
      }
    }

    public virtual void OpenSubNode(string name, bool createNew)
    {
      Push(registryKey.CreateSubKey(name));
    }

    public void OpenSubNode(string name)
    {
      RegistryKey subKey = registryKey.OpenSubKey(name, true);
      if (subKey == null)
        throw new KeyNotFoundException(name);
      Push(subKey);
    }

    public void CloseSubNode()
    {
      if (openedKeys.Count == 0)
        throw new InvalidOperationException("No sub node is open.");
      registryKey.Close();
      registryKey = openedKeys.Pop();
    }

    /// <summary>The names of the key's values, then of its subkeys.</summary>
    public string[] GetChildrenNames()
    {
      List<string> names = new List<string>(registryKey.GetValueNames());
      names.AddRange(registryKey.GetSubKeyNames());
      return names.ToArray();
    }

    private void Push(RegistryKey subKey)
    {
      openedKeys.Push(registryKey);
      registryKey = subKey;
    }
  }
}
