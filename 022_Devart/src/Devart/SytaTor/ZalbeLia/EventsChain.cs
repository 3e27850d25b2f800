/*
 * Records events as a tree in which an event can raise child events, and walks that tree depth
 * first with a single cursor. AddEvent either makes the new event the root or hangs it under the
 * cursor's node. MoveNextEvent advances the cursor in pre-order, so events added while one is
 * being handled are visited right after it. Properties stored on an event can be read back by its
 * children through GetParentEventProperty. Reset empties the tree and bumps Version, so a caller
 * holding an older number can tell that the chain was replaced.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
  public class EventsChain
  {
    /// <summary>
    /// The single root; it never gets a Next sibling, because only AddChild sets Next, so
    /// MoveNextEvent ends when it climbs back to it.
    /// </summary>
    private EventsChain.ZalbeLiaEvent mRoot;
    /// <summary>
    /// The cursor that every Current member and AddEvent use; it is null on a new chain, after
    /// Reset, and after the first AddEvent until MoveNextEvent runs.
    /// </summary>
    private EventsChain.ZalbeLiaEvent mCurrent;

    private EventsChain.ZalbeLiaEvent CurrentNode
    {
      get => this.mCurrent;
      set => this.mCurrent = value;
    }

    public ZalbeLiaEventArgs CurrentEvent
    {
      get
      {
        EventsChain.ZalbeLiaEvent currentEvent = this.CurrentNode;
        return currentEvent == null ? (ZalbeLiaEventArgs) null : currentEvent.Event;
      }
    }

    public IEnumerable<IZalbeLiaController> CurrentControllers
    {
      get
      {
        EventsChain.ZalbeLiaEvent currentEvent = this.CurrentNode;
        // With no current node this returns null, not an empty sequence.
        return currentEvent != null ? currentEvent.Controllers : (IEnumerable<IZalbeLiaController>) null;
      }
    }

    /// <summary>
    /// This is also true when both are null, as on a new or reset chain.
    /// </summary>
    public bool CurrentIsRoot => this.mRoot == this.CurrentNode;

    public uint Version { get; private set; }

    /// <summary>
    /// Takes one pre-order step: the root first, then the first child, otherwise the nearest Next
    /// sibling of this node or of an ancestor. With root A holding B and C, and B holding D, a walk
    /// from D climbs to B and moves to C. From C it finds no Next up to A, so it returns false and
    /// leaves the cursor on C.
    /// </summary>
    public bool MoveNextEvent()
    {
      bool flag = true;
      if (this.CurrentNode == null)
      {
        if (this.mRoot != null)
          this.CurrentNode = this.mRoot;
        else
          flag = false;
      }
      else if (this.CurrentNode.Count > 0)
      {
        this.CurrentNode = this.CurrentNode[0];
      }
      else
      {
        EventsChain.ZalbeLiaEvent zalbeLiaEvent = this.CurrentNode;
        for (; zalbeLiaEvent != null; zalbeLiaEvent = zalbeLiaEvent.Parent)
        {
          if (zalbeLiaEvent.Next != null)
          {
            zalbeLiaEvent = zalbeLiaEvent.Next;
            break;
          }
        }
        if (zalbeLiaEvent != null)
          this.CurrentNode = zalbeLiaEvent;
        else
          flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Steps back to the event that raised the current one, once the current one is handled, so
    /// the next event it raises is added beside it.
    /// </summary>
    public void MoveToParentEvent()
    {
      if (this.CurrentNode != null && this.CurrentNode.Parent != null)
        this.CurrentNode = this.CurrentNode.Parent;
    }

    public ZalbeLiaEventArgs GetParentEvent()
    {
      EventsChain.ZalbeLiaEvent currentEvent = this.CurrentNode;
      return currentEvent == null || currentEvent.Parent == null ? (ZalbeLiaEventArgs) null : currentEvent.Parent.Event;
    }

    public object GetParentEventProperty(string properyName, object defaultValue)
    {
      // A stored null is returned as null; defaultValue is used only when there is no current
      // node, no parent, or no such key.
      return this.CurrentNode == null || this.CurrentNode.Parent == null ? defaultValue : this.CurrentNode.Parent.GetProperty(properyName, defaultValue);
    }

    public void SetCurrentEventProperty(string properyName, object value)
    {
      EventsChain.ZalbeLiaEvent currentEvent = this.CurrentNode;
      // With no current node the value is dropped without an error.
      if (currentEvent == null)
        return;
      currentEvent.SetProperty(properyName, value);
    }

    public void AddEvent(IEnumerable<IZalbeLiaController> controllers, ZalbeLiaEventArgs sqlEvent)
    {
      EventsChain.ZalbeLiaEvent toAdd = new EventsChain.ZalbeLiaEvent(controllers, sqlEvent);
      // The first event becomes the root, but the cursor is not moved to it. MoveNextEvent must
      // run before a child can be added, or the throw below fires.
      if (this.mRoot == null)
      {
        this.mRoot = toAdd;
      }
      else
      {
        if (this.CurrentNode == null)
          throw new InvalidOperationException(sqlEvent == null ? "Event is NULL" : string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Event '{0}' couldn't be added", (object) sqlEvent.EventId));
        this.CurrentNode.AddChild(toAdd);
      }
    }

    public void Reset()
    {
      this.mRoot = (EventsChain.ZalbeLiaEvent) null;
      this.CurrentNode = (EventsChain.ZalbeLiaEvent) null;
      // Wraps from uint.MaxValue to 1, so 0 is seen only before the first Reset.
      this.Version = this.Version == uint.MaxValue ? 1U : this.Version + 1U;
    }

    private class ZalbeLiaEvent
    {
      /// <summary>
      /// Children in the order they were added; the list is created by the first AddChild.
      /// </summary>
      private List<EventsChain.ZalbeLiaEvent> mAction;
      private Dictionary<string, object> mPropertys;
      private readonly ZalbeLiaEventArgs action;
      private readonly IEnumerable<IZalbeLiaController> controllers;
      private EventsChain.ZalbeLiaEvent parent;
      private EventsChain.ZalbeLiaEvent next;

      public ZalbeLiaEvent(IEnumerable<IZalbeLiaController> controllers, ZalbeLiaEventArgs action)
      {
        this.controllers = controllers;
        this.action = action;
      }

      public ZalbeLiaEventArgs Event => this.action;

      public IEnumerable<IZalbeLiaController> Controllers => this.controllers;

      public EventsChain.ZalbeLiaEvent Parent
      {
        get => this.parent;
        private set => this.parent = value;
      }

      public EventsChain.ZalbeLiaEvent Next
      {
        get => this.next;
        private set => this.next = value;
      }

      public int Count
      {
        get
        {
          // -1 means no child was ever added. Once the list exists it holds at least one child, so
          // 0 is never returned.
          if (this.mAction == null)
            return -1;
          return this.mAction.Count;
        }
      }

      public EventsChain.ZalbeLiaEvent this[int index]
      {
        get
        {
          int count = this.Count;
          // A negative index with children present passes this check and is then rejected by the
          // List itself.
          if (count < 0 || count <= index)
            throw new ArgumentOutOfRangeException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Index = {0}, Count = {1}", (object) index, (object) count));
          return this.mAction[index];
        }
      }

      public void AddChild(EventsChain.ZalbeLiaEvent toAdd)
      {
        if (this.mAction == null)
          this.mAction = new List<EventsChain.ZalbeLiaEvent>();
        // Links the former last child to the new one, which is how MoveNextEvent reaches siblings
        // without using indexes.
        if (this.mAction.Count > 0)
          this.mAction[this.mAction.Count - 1].Next = toAdd;
        this.mAction.Add(toAdd);
        toAdd.Parent = this;
      }

      public object GetProperty(string properyName, object defaultValue)
      {
        object obj;
        return this.mPropertys == null || !this.mPropertys.TryGetValue(properyName, out obj) ? defaultValue : obj;
      }

      public void SetProperty(string properyName, object value)
      {
        if (this.mPropertys == null)
          this.mPropertys = new Dictionary<string, object>(2);
        this.mPropertys[properyName] = value;
      }
    }
  }
}
