/*
 * Keeps subscribers as entries that hold their target through a WeakReference, managed via
 * ConnectionHelper, plus an int key. Adding reuses the first slot whose target reads as null
 * before appending. Removing resets the matching slot to an empty entry instead of shrinking the
 * list. Notify walks every slot and passes each live entry whose key fits to HandleNotification;
 * an entry for which that returns false is cleared. The enumerator yields only slots whose entry
 * is alive.
 */
namespace Devart.Common
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  internal class WeakSubscriberList : IEnumerable
  {
    private List<WeakSubscriberEntry> FList;

    internal const int LevelOne   = 1;
    internal const int LevelTwo   = 2;
    internal const int LevelThree = 3;

    public WeakSubscriberList()
    {
      FList = new List<WeakSubscriberEntry>(100);
    }

    public void Add(object value)
    {
      AddWithKey(value, 0);
    }

    public virtual void AddWithKey(object value, int data)
    {
      StoreEntry(value, data);
    }

    protected void StoreEntry(object value, int data)
    {
      // A slot reads null after Remove, after a cleared notification, or when Target yields null
      // for it.
      for (int i = 0; i < FList.Count; i++)
      {
        if (FList[i].Target == null)
        {
          FList[i] = new WeakSubscriberEntry(value, data);
          return;
        }
      }

      FList.Add(new WeakSubscriberEntry(value, data));
    }

    public IEnumerator GetEnumerator()
    {
      return new WeakSubscriberEnumerator(FList);
    }

    public void Notify(int signature, int data, object obj)
    {
      for (int i = 0; i < FList.Count; i++)
      {
        // WeakSubscriberEntry is a struct, so Dispatch changes only this local copy. Writing the
        // copy back once it is no longer alive is what clears the slot in the list.
        WeakSubscriberEntry entry = FList[i];
        entry.Dispatch(signature, data, obj, this);
        if (!entry.IsAlive)
          FList[i] = entry;
      }
    }

    public void Clear()
    {
      FList.Clear();
    }

    public virtual void Remove(object value)
    {
      RemoveEntry(value);
    }

    protected void RemoveEntry(object value)
    {
      for (int i = 0; i < FList.Count; i++)
      {
        // Reference equality; only the first matching slot is emptied.
        if (value == FList[i].Target)
        {
          FList[i] = new WeakSubscriberEntry();
          return;
        }
      }
    }

    /// <summary>
    /// By default every notified subscriber is disposed, and the false result drops its entry after
    /// this one notification. value must implement IDisposable or the cast throws.
    /// </summary>
    protected virtual bool HandleNotification(int signature, object value, int data, object obj)
    {
      ((IDisposable)value).Dispose();
      return false;
    }

    internal struct WeakSubscriberEntry
    {
      public WeakSubscriberEntry(object value, int data)
      {
        FData = data;
        FController = null;
        this.Target = value;
      }

      public bool Dispatch(int signature, int data, object obj, WeakSubscriberList Collection)
      {
        // Notify ignores this result; only an already empty entry returns true.
        if (!this.IsAlive)
          return true;

        // data 0 reaches every entry. Any other value reaches only entries stored with that key,
        // for example Notify(s, 2, o) only reaches entries added with key 2.
        if ((data == 0) || (data == FData))
        {
          // Target is read once into a local, so the null check and the handler see the same
          // object.
          object Controller1 = this.Target;
          if ((Controller1 != null) && !Collection.HandleNotification(signature, Controller1, FData, obj))
          {
            FData = 0;
            FController = null;
          }
        }

        return false;
      }

      public bool IsAlive
      {
        get
        {
          // True while any WeakReference is held; this does not itself look at the referenced
          // object.
          return FController != null;
        }
      }

      public int Key
      {
        get
        {
          return FData;
        }

        set
        {
          FData = value;
        }
      }

      public object Target
      {
        get
        {
          return ConnectionHelper.b(FController);
        }

        set
        {
          ConnectionHelper.a(ref FController, value);
        }
      }

      private int FData;
      private WeakReference FController;
    }

    private sealed class WeakSubscriberEnumerator : IEnumerator
    {
      internal WeakSubscriberEnumerator(List<WeakSubscriberEntry> List)
      {
        FList    = List;
        FPointer = -1;
      }

      /// <summary>
      /// Skips empty slots and reads the live list, so changes made during enumeration show up in
      /// it.
      /// </summary>
      bool IEnumerator.MoveNext()
      {
        for (int i = FPointer + 1; i < FList.Count; i++)
        {
          FPointer = i;
          if (FList[i].IsAlive)
            return true;
        }
        return false;
      }

      void IEnumerator.Reset()
      {
        FPointer = -1;
      }

      object IEnumerator.Current
      {
        get
        {
          return FList[FPointer].Target;
        }
      }
      private int FPointer;
      private readonly List<WeakSubscriberEntry> FList;
    }
  }
}
