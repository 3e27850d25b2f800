using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>The lines' change notifications under 077's events-provider name.</summary>
  internal partial class CustomTextStrings : ITextSourceEventsProvider, IChangeListener
  {
    private EventHandler changedHandlers;

    public ITextSourceEventsProvider Events
    {
      get { return this; }
    }

    /// <summary>Raised when the buffer reports a change (outside BeginUpdate/EndUpdate).</summary>
    event EventHandler ITextSourceEventsProvider.Changed
    {
      add
      {
        if (changedHandlers == null)
          AddListener(this);
        changedHandlers += value;
      }
      remove
      {
        changedHandlers -= value;
        if (changedHandlers == null)
          RemoveListener(this);
      }
    }

    void IChangeListener.OnDocumentChanged(object sender, EventArgs e)
    {
      EventHandler handlers = changedHandlers;
      if (handlers != null)
        handlers(this, e);
    }
  }
}
