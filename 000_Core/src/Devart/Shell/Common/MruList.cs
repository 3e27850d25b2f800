using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A most-recently-used list of strings (files, servers, search texts). The newest item comes
  /// first; an item added again moves to the top; the list keeps at most MaxCount items. It is
  /// kept in the registry as values ItemName1, ItemName2... of a subkey.
  /// </summary>
  public class MruList
  {
    public delegate void MruListChangedEventHandler(object sender, EventArgs e);

    private readonly List<string> itemList = new List<string>();
    private int maxCount = 10;

    public MruList()
    {
      this.ItemName = "File";
      this.IgnoreCase = true;
    }

    public event MruListChangedEventHandler MruListChanged;

    /// <summary>The items, newest first.</summary>
    public List<string> ItemList
    {
      get { return this.itemList; }
    }

    public int MaxCount
    {
      get { return this.maxCount; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException("value");
        this.maxCount = value;
        if (this.Trim())
          this.OnMruListChanged();
      }
    }

    /// <summary>The prefix of the registry value names.</summary>
    public string ItemName { get; set; }

    /// <summary>Whether items that differ only in case are the same item.</summary>
    public bool IgnoreCase { get; set; }

    public int Count
    {
      get { return this.itemList.Count; }
    }

    public string this[int index]
    {
      get { return this.itemList[index]; }
    }

    public bool Contains(string item)
    {
      return this.IndexOf(item) >= 0;
    }

    /// <summary>Puts an item at the top of the list.</summary>
    public void AddItem(string item)
    {
      if (string.IsNullOrEmpty(item))
        return;
      int index = this.IndexOf(item);
      if (index == 0 && string.Equals(this.itemList[0], item, StringComparison.Ordinal))
        return;
      if (index >= 0)
        this.itemList.RemoveAt(index);
      this.itemList.Insert(0, item);
      this.Trim();
      this.OnMruListChanged();
    }

    public void RemoveItem(string item)
    {
      int index = this.IndexOf(item);
      if (index < 0)
        return;
      this.itemList.RemoveAt(index);
      this.OnMruListChanged();
    }

    public void Clear()
    {
      if (this.itemList.Count == 0)
        return;
      this.itemList.Clear();
      this.OnMruListChanged();
    }

    /// <summary>Reads the list from the subkey <paramref name="name"/> of <paramref name="key"/>; a missing key or subkey gives an empty list.</summary>
    public void LoadFromRegistry(RegistryKey key, string name)
    {
      this.itemList.Clear();
      if (key != null)
      {
        using (RegistryKey subKey = key.OpenSubKey(name))
        {
          if (subKey != null)
          {
            for (int i = 1; this.itemList.Count < this.maxCount; i++)
            {
              string item = subKey.GetValue(this.ItemName + i) as string;
              if (item == null)
                break;
              if (item.Length > 0 && this.IndexOf(item) < 0)
                this.itemList.Add(item);
            }
          }
        }
      }
      this.OnMruListChanged();
    }

    /// <summary>Writes the list to the subkey <paramref name="name"/> of <paramref name="key"/>, replacing what was there.</summary>
    public void SaveToRegistry(RegistryKey key, string name)
    {
      if (key == null)
        return;
      key.DeleteSubKey(name, false);
      using (RegistryKey subKey = key.CreateSubKey(name))
      {
        if (subKey == null)
          return;
        for (int i = 0; i < this.itemList.Count; i++)
          subKey.SetValue(this.ItemName + (i + 1), this.itemList[i]);
      }
    }

    private int IndexOf(string item)
    {
      StringComparison comparison = this.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
      for (int i = 0; i < this.itemList.Count; i++)
      {
        if (string.Equals(this.itemList[i], item, comparison))
          return i;
      }
      return -1;
    }

    private bool Trim()
    {
      if (this.itemList.Count <= this.maxCount)
        return false;
      this.itemList.RemoveRange(this.maxCount, this.itemList.Count - this.maxCount);
      return true;
    }

    protected virtual void OnMruListChanged()
    {
      MruListChangedEventHandler handler = this.MruListChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
