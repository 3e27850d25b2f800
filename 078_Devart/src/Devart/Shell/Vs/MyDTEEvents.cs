/*
 * Offers five parameterless events for window and document activity, each backed by its own
 * delegate field. Subscriptions are added and removed with a compare-and-swap loop, so concurrent
 * subscribers do not overwrite each other. The private Raise methods invoke the matching field
 * with this object as sender and EventArgs.Empty, so the Window or Document they receive is not
 * passed to handlers.
 */
using System;
using EnvDTE;

namespace Devart.Shell.Vs
{
  internal sealed class MyDTEEvents : IVsDteEvents
  {
    #region Methods

    /// <summary>
    /// The window argument is not forwarded; handlers only learn that a window was created, not
    /// which one.
    /// </summary>
    private void RaiseWindowCreated(Window window)
    {
      if (FWindowCreated != null)
        FWindowCreated(this, EventArgs.Empty);
    }

    private void RaiseWindowClosing(Window window)
    {
      if (FWindowClosing != null)
        FWindowClosing(this, EventArgs.Empty);
    }

    /// <summary>
    /// Handlers cannot tell which document was saved, because only EventArgs.Empty is sent.
    /// </summary>
    private void RaiseDocumentSaved(Document document)
    {
      if (FDocumentSaved != null)
        FDocumentSaved(this, EventArgs.Empty);
    }

    private void RaiseDocumentOpened(Document document)
    {
      if (FDocumentOpened != null)
        FDocumentOpened(this, EventArgs.Empty);
    }

    private void RaiseDocumentClosing(Document document)
    {
      if (FDocumentClosing != null)
        FDocumentClosing(this, EventArgs.Empty);
    }

    #endregion

    #region Event Declarations

    /// <summary>
    /// Each event below uses the same lock-free accessor pattern instead of the compiler-generated
    /// one, working on its own field.
    /// </summary>
    public event EventHandler DocumentClosing
    {
      add
      {
        EventHandler handler = FDocumentClosing;
        EventHandler snapshot;
        // CompareExchange writes newValue only if the field still holds snapshot and returns the
        // value it found; if another thread changed the field in between, the loop retries with
        // that fresh value, so no concurrent subscription is lost.
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Combine(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FDocumentClosing, newValue, snapshot);
        }
          while (handler != snapshot);
      }
      // Delegate.Remove drops the last matching occurrence of value and leaves the list unchanged
      // if value was never added.
      remove
      {
        EventHandler handler = FDocumentClosing;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Remove(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FDocumentClosing, newValue, snapshot);
        }
        while (handler != snapshot);
      }
    }

    /// <summary>
    /// Same compare-and-swap pattern as DocumentClosing, applied to FDocumentOpened.
    /// </summary>
    public event EventHandler DocumentOpened
    {
      add
      {
        EventHandler handler = FDocumentOpened;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Combine(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FDocumentOpened, newValue, snapshot);
        }
          while (handler != snapshot);
      }
      remove
      {
        EventHandler handler = FDocumentOpened;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Remove(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FDocumentOpened, newValue, snapshot);
        }
        while (handler != snapshot);
      }
    }

    /// <summary>
    /// Same compare-and-swap pattern as DocumentClosing, applied to FDocumentSaved.
    /// </summary>
    public event EventHandler DocumentSaved
    {
      add
      {
        EventHandler handler = FDocumentSaved;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Combine(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FDocumentSaved, newValue, snapshot);
        }
          while (handler != snapshot);
      }
      remove
      {
        EventHandler handler = FDocumentSaved;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Remove(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FDocumentSaved, newValue, snapshot);
        }
        while (handler != snapshot);
      }
    }

    /// <summary>
    /// Same compare-and-swap pattern as DocumentClosing, applied to FWindowClosing.
    /// </summary>
    public event EventHandler WindowClosing
    {
      add
      {
        EventHandler handler = FWindowClosing;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Combine(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FWindowClosing, newValue, snapshot);
        }
          while (handler != snapshot);
      }
      remove
      {
        EventHandler handler = FWindowClosing;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Remove(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FWindowClosing, newValue, snapshot);
        }
        while (handler != snapshot);
      }
    }

    /// <summary>
    /// Same compare-and-swap pattern as DocumentClosing, applied to FWindowCreated.
    /// </summary>
    public event EventHandler WindowCreated
    {
      add
      {
        EventHandler handler = FWindowCreated;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Combine(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FWindowCreated, newValue, snapshot);
        }
          while (handler != snapshot);
      }
      remove
      {
        EventHandler handler = FWindowCreated;
        EventHandler snapshot;
        do
        {
          snapshot = handler;
          EventHandler newValue = (EventHandler)Delegate.Remove(snapshot, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref FWindowCreated, newValue, snapshot);
        }
        while (handler != snapshot);
      }
    }

    /// <summary>
    /// A null field means no subscribers; the Raise methods check for null before invoking.
    /// </summary>
    private EventHandler FDocumentClosing;
    private EventHandler FDocumentOpened;
    private EventHandler FDocumentSaved;
    private EventHandler FWindowClosing;
    private EventHandler FWindowCreated;

    #endregion
  }
}
