/*
 * Adapts the COM connection-point events of a help interface to .NET events. The provider wraps a
 * connection point container, and on the first subscription Init locates the connection point.
 * Each added delegate gets its own sink helper, which is advised separately and kept with its
 * cookie. Removing a delegate finds its helper by delegate equality and unadvises it; when that
 * was the last helper, the connection point is dropped, so the next subscription calls Init again.
 * The sink helper receives the COM callbacks and forwards them to the delegate it holds.
 */
#pragma warning disable 1591

namespace Microsoft.VisualStudio.Help.Interop
{
  using System;
  using System.Runtime.InteropServices;

  [System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [ComEventInterface(typeof(IVsHelpEvents), typeof(IVsHelpEvents_Event))]
  internal interface IVsHelpEvents_Event
  {
    /// <summary>
    /// Adding or removing a handler goes through the provider's accessors, which advise or unadvise
    /// a sink helper.
    /// </summary>
    event IVsHelpEvents_OnCollectionChangedEventHandler OnCollectionChanged;
    event IVsHelpEvents_OnFilterChangedEventHandler OnFilterChanged;
  }

  [System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal delegate void IVsHelpEvents_OnCollectionChangedEventHandler(string text1, string text2);

  [System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal delegate void IVsHelpEvents_OnFilterChangedEventHandler(string text1);

  internal sealed class IVsHelpEvents_EventProvider : IVsHelpEvents_Event, IDisposable
  {
    public event IVsHelpEvents_OnCollectionChangedEventHandler OnCollectionChanged
    {
      add
      {
        // Locking the provider serializes subscription, removal and Dispose, which all touch the
        // helper list and the connection point.
        lock (this)
        {
          if (m_ConnectionPoint == null)
          {
            this.Init();
          }
          // A helper carries only one delegate and its other delegate stays null, which is how
          // removal tells collection subscriptions from filter subscriptions.
          IVsHelpEvents_SinkHelper iVsHelpEvents_SinkHelper = new IVsHelpEvents_SinkHelper();
          int cookie = 0;
          // Advise returns the cookie that Unadvise later needs to detach exactly this helper.
          this.m_ConnectionPoint.Advise(iVsHelpEvents_SinkHelper, out cookie);
          iVsHelpEvents_SinkHelper.m_dwCookie = cookie;
          iVsHelpEvents_SinkHelper.m_OnCollectionChangedDelegate = value;
          this.m_aEventSinkHelpers.Add(iVsHelpEvents_SinkHelper);
        }
      }
      remove
      {
        lock (this)
        {
          IVsHelpEvents_SinkHelper iVsHelpEvents_SinkHelper;
          int count = this.m_aEventSinkHelpers.Count;
          int num = 0;
          if (0 < count)
          {
            do
            {
              iVsHelpEvents_SinkHelper = (IVsHelpEvents_SinkHelper)this.m_aEventSinkHelpers[num];
              // Only the first helper with an equal delegate is removed, so a delegate added twice
              // needs two removals.
              if (iVsHelpEvents_SinkHelper.m_OnCollectionChangedDelegate != null && iVsHelpEvents_SinkHelper.m_OnCollectionChangedDelegate.Equals(value))
              {
                this.m_aEventSinkHelpers.RemoveAt(num);
                this.m_ConnectionPoint.Unadvise(iVsHelpEvents_SinkHelper.m_dwCookie);
                // count is the size before removal, so a value of 1 means the list is now empty;
                // the connection point and list are then dropped, and the next add calls Init.
                if (count > 1)
                {
                  break;
                }
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
                break;
              }
              else
              {
                num++;
              }
            }
            while (num < count);
          }
        }
      }
    }
    public event IVsHelpEvents_OnFilterChangedEventHandler OnFilterChanged
    {
      add
      {
        lock (this)
        {
          if (m_ConnectionPoint == null)
          {
            this.Init();
          }
          IVsHelpEvents_SinkHelper iVsHelpEvents_SinkHelper = new IVsHelpEvents_SinkHelper();
          int cookie = 0;
          this.m_ConnectionPoint.Advise(iVsHelpEvents_SinkHelper, out cookie);
          iVsHelpEvents_SinkHelper.m_dwCookie = cookie;
          iVsHelpEvents_SinkHelper.m_OnFilterChangedDelegate = value;
          this.m_aEventSinkHelpers.Add(iVsHelpEvents_SinkHelper);
        }
      }
      remove
      {
        lock (this)
        {
          IVsHelpEvents_SinkHelper iVsHelpEvents_SinkHelper;
          int count = this.m_aEventSinkHelpers.Count;
          int num = 0;
          if (0 < count)
          {
            do
            {
              iVsHelpEvents_SinkHelper = (IVsHelpEvents_SinkHelper)this.m_aEventSinkHelpers[num];
              if (iVsHelpEvents_SinkHelper.m_OnFilterChangedDelegate != null && iVsHelpEvents_SinkHelper.m_OnFilterChangedDelegate.Equals(value))
              {
                this.m_aEventSinkHelpers.RemoveAt(num);
                this.m_ConnectionPoint.Unadvise(iVsHelpEvents_SinkHelper.m_dwCookie);
                if (count > 1)
                {
                  break;
                }
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
                break;
              }
              else
              {
                num++;
              }
            }
            while (num < count);
          }
        }
      }
    }

    public IVsHelpEvents_EventProvider(Object obj1)
    {
      this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj1;
    }
    /// <summary>
    /// The finalizer unadvises any remaining helpers if Dispose was never called.
    /// </summary>
    ~IVsHelpEvents_EventProvider()
    {
      this.Dispose();
    }

    /// <summary>
    /// Unadvises every helper still in the list. Any exception is swallowed, and the method then
    /// returns before GC.SuppressFinalize.
    /// </summary>
    public void Dispose()
    {
      lock (this)
      {
        try
        {
          if (this.m_ConnectionPoint == null)
          {
            return;
          }
          int count = this.m_aEventSinkHelpers.Count;
          int iRes = 0;
          if (0 >= count)
          {
            return;
          }
          do
          {
            IVsHelpEvents_SinkHelper helper = (IVsHelpEvents_SinkHelper)this.m_aEventSinkHelpers[iRes];
            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
            iRes++;
          }
          while (iRes < count);
        }
        catch (Exception)
        {
          return;
        }
      }
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Builds the event interface id from the fixed bytes, asks the container for that connection
    /// point and starts an empty helper list.
    /// </summary>
    private void Init()
    {
      System.Runtime.InteropServices.ComTypes.IConnectionPoint ret = null;
      byte[] ByteGuid = new byte[] { 0x90, 0x44, 0x7E, 0x50, 0x8C, 0x5A, 0xD3, 0x11, 0xB8, 0x97, 0x00, 0xC0, 0x4F, 0x79, 0xF8, 0x02 };
      System.Guid iid = new System.Guid(ByteGuid);
      this.m_ConnectionPointContainer.FindConnectionPoint(ref iid, out ret);
      this.m_ConnectionPoint = ret;
      this.m_aEventSinkHelpers = new System.Collections.ArrayList();
    }
    private System.Collections.ArrayList m_aEventSinkHelpers;
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
  }

  /// <summary>
  /// No class interface is generated, so COM sees the sink only through IVsHelpEvents.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  internal sealed class IVsHelpEvents_SinkHelper : IVsHelpEvents
  {
    /// <summary>
    /// Cookie returned by Advise; it stays zero until the helper is advised.
    /// </summary>
    public int m_dwCookie;
    public IVsHelpEvents_OnCollectionChangedEventHandler m_OnCollectionChangedDelegate;
    public IVsHelpEvents_OnFilterChangedEventHandler m_OnFilterChangedDelegate;
    /// <summary>
    /// A callback reaching a helper registered for the other event finds a null delegate and does
    /// nothing.
    /// </summary>
    public void OnCollectionChanged(string text1, string text2)
    {
      if (this.m_OnCollectionChangedDelegate != null)
      {
        this.m_OnCollectionChangedDelegate(text1, text2);
      }
    }
    public void OnFilterChanged(string text1)
    {
      if (this.m_OnFilterChangedDelegate != null)
      {
        this.m_OnFilterChangedDelegate(text1);
      }
    }
    internal IVsHelpEvents_SinkHelper()
    {
      this.m_dwCookie = 0;
      this.m_OnCollectionChangedDelegate = null;
      this.m_OnFilterChangedDelegate = null;
    }
  }
}

#pragma warning restore 1591
