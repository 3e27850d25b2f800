/*
 * Exposes five parameterless notifications to IVsDteEvents subscribers: document opened, saved and
 * closing, and window created and closing. Each event keeps its handlers in a private multicast
 * delegate field. Subscribing and unsubscribing replace that field through a compare-exchange
 * retry loop instead of a lock. The private On helpers invoke the current delegate with this
 * instance as sender and EventArgs.Empty. The EnvDTE Document or Window they receive is never
 * passed on to handlers.
 */
using System;
using System.Runtime.CompilerServices;

using EnvDTE;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;

namespace Devart.Shell.Vs
{
  internal sealed class DteEventsImpl : IVsDteEvents
  {
    /// <summary>
    /// Backing multicast delegates, one per event. Each is null while it has no subscribers and is
    /// only ever replaced as a whole by the accessors below.
    /// </summary>
    private EventHandler _DocumentClosing;
    private EventHandler _DocumentOpened;
    private EventHandler _DocumentSaved;
    private EventHandler _WindowClosing;
    private EventHandler _WindowCreated;

    public event EventHandler DocumentOpened
    {
      add
      {
        // The current delegate is read once as a snapshot, and every retry of the loop starts from
        // the value that CompareExchange reported.
        EventHandler eventHandler = _DocumentOpened;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          // Delegate.Combine builds a new invocation list and leaves the old one alone. Combining
          // a null field with a handler yields just that handler.
          EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler1, value);
          // The field is written only if it still holds the snapshot, and the value actually found
          // is returned. For example, if another thread adds handler B between the read and this
          // call, the returned value differs from the snapshot, so the loop runs again and
          // combines onto the list that already holds B.
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DocumentOpened, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
      remove
      {
        EventHandler eventHandler = _DocumentOpened;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          // Delegate.Remove drops the last matching entry. Removing the only handler leaves the
          // field null. Removing a handler that was never added returns the same delegate, so the
          // exchange succeeds at once and nothing changes.
          EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DocumentOpened, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDocumentOpened(Document doc)
    {
      // The null check means raising with no subscribers does nothing. The doc argument is
      // ignored, so handlers cannot tell which document fired the event.
      if (_DocumentOpened != null)
        _DocumentOpened(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses the same lock-free combine and remove loop as DocumentOpened, applied to
    /// _DocumentSaved.
    /// </summary>
    public event EventHandler DocumentSaved
    {
      add
      {
        EventHandler eventHandler = _DocumentSaved;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DocumentSaved, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
      remove
      {
        EventHandler eventHandler = _DocumentSaved;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DocumentSaved, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDocumentSaved(Document doc)
    {
      if (_DocumentSaved != null)
        _DocumentSaved(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses the same lock-free combine and remove loop as DocumentOpened, applied to
    /// _DocumentClosing.
    /// </summary>
    public event EventHandler DocumentClosing
    {
      add
      {
        EventHandler eventHandler = _DocumentClosing;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DocumentClosing, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
      remove
      {
        EventHandler eventHandler = _DocumentClosing;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DocumentClosing, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDocumentClosing(Document doc)
    {
      if (_DocumentClosing != null)
        _DocumentClosing(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses the same lock-free combine and remove loop as DocumentOpened, applied to
    /// _WindowCreated.
    /// </summary>
    public event EventHandler WindowCreated
    {
      add
      {
        EventHandler eventHandler = _WindowCreated;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _WindowCreated, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
      remove
      {
        EventHandler eventHandler = _WindowCreated;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _WindowCreated, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnWindowCreated(Window window)
    {
      // Like the document raisers, this passes EventArgs.Empty, so the window argument does not
      // reach handlers.
      if (_WindowCreated != null)
        _WindowCreated(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses the same lock-free combine and remove loop as DocumentOpened, applied to
    /// _WindowClosing.
    /// </summary>
    public event EventHandler WindowClosing
    {
      add
      {
        EventHandler eventHandler = _WindowClosing;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _WindowClosing, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
      remove
      {
        EventHandler eventHandler = _WindowClosing;
        EventHandler eventHandler1;
        do
        {
          eventHandler1 = eventHandler;
          EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler1, value);
          eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _WindowClosing, eventHandler2, eventHandler1);
        }
        while (eventHandler != eventHandler1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnWindowClosing(Window window)
    {
      if (_WindowClosing != null)
        _WindowClosing(this, EventArgs.Empty);
    }
  }
}
