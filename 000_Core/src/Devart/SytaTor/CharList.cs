using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A growing list of characters whose backing array (RawData) is written out directly.
  /// </summary>
  public class CharList : IList<char>
  {
    private char[] items;
    private int count;

    public CharList()
      : this(16)
    {
    }

    public CharList(int capacity)
    {
      items = new char[Math.Max(capacity, 1)];
    }

    /// <summary>The backing array; only the first Count characters are in use.</summary>
    public char[] RawData
    {
      get { return items; }
    }

    public int Count
    {
      get { return count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public char this[int index]
    {
      get
      {
        if (index < 0 || index >= count)
          throw new ArgumentOutOfRangeException("index");
        return items[index];
      }
      set
      {
        if (index < 0 || index >= count)
          throw new ArgumentOutOfRangeException("index");
        items[index] = value;
      }
    }

    public void Add(char item)
    {
      EnsureCapacity(count + 1);
      items[count++] = item;
    }

    public void AddRange(string text)
    {
      if (string.IsNullOrEmpty(text))
        return;
      EnsureCapacity(count + text.Length);
      text.CopyTo(0, items, count, text.Length);
      count += text.Length;
    }

    public void AddRange(char[] chars, int index, int length)
    {
      EnsureCapacity(count + length);
      Array.Copy(chars, index, items, count, length);
      count += length;
    }

    public void Clear()
    {
      count = 0;
    }

    public bool Contains(char item)
    {
      return IndexOf(item) >= 0;
    }

    public void CopyTo(char[] array, int arrayIndex)
    {
      Array.Copy(items, 0, array, arrayIndex, count);
    }

    public int IndexOf(char item)
    {
      return Array.IndexOf(items, item, 0, count);
    }

    public void Insert(int index, char item)
    {
      if (index < 0 || index > count)
        throw new ArgumentOutOfRangeException("index");
      EnsureCapacity(count + 1);
      Array.Copy(items, index, items, index + 1, count - index);
      items[index] = item;
      count++;
    }

    public bool Remove(char item)
    {
      int index = IndexOf(item);
      if (index < 0)
        return false;
      RemoveAt(index);
      return true;
    }

    public void RemoveAt(int index)
    {
      if (index < 0 || index >= count)
        throw new ArgumentOutOfRangeException("index");
      count--;
      Array.Copy(items, index + 1, items, index, count - index);
    }

    public override string ToString()
    {
      return new string(items, 0, count);
    }

    public IEnumerator<char> GetEnumerator()
    {
      for (int i = 0; i < count; i++)
        yield return items[i];
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    private void EnsureCapacity(int size)
    {
      if (size <= items.Length)
        return;
      Array.Resize(ref items, Math.Max(size, items.Length * 2));
    }
  }
}
