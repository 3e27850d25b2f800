/*
 * Highlights occurrences of the word or construct under the caret in the editor. The host manager
 * passes it events. Edits remove existing markers. A caret move outside every marker clears them
 * and restarts context detection. A ContextUpdated event draws new markers from spans found by the
 * data provider. The lazily built ContextHelper does the detection itself, and highlighting runs
 * only in text-edit mode with the option enabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.Shell.Controls.Edit;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Interfaces;

namespace Devart.SytaTor.ZalbeLia
{
  public class HighlightController : IZalbeLiaController, IDisposable
  {
    private const int HighlightInterval = 1000;

    IZalbeLiaWindowHost host;
    IZalbeLiaEnvironmentDescriptor environment;
    IHostManager hostManager;

    ITextHighlighter highlighter;
    ZalbeLiaOptionGroup options;

    EntireContext currentContext;
    HighlightContextHelper helper;

    HightlightDataProvider provider;
    /// <summary>
    /// Items grouped by GroupId. The map is filled on the first read of ContextHelper and stays
    /// null when GetHighlightBlocks returns null.
    /// </summary>
    Dictionary<int, IList<HighlightItem>> itemsByGroups;

    bool highlightEnabled;
    bool disposed;

    public HighlightController(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager)
    {
      this.host = host;
      this.environment = environment;
      this.hostManager = hostManager;

      highlighter = host.TextHighlighter;

      provider = new HightlightDataProvider(host, hostManager.LanguageService.NameConverter);
      options = ServiceManager.GetContainer(environment.FactoryId).Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;

      SubscribeEvents(true);
      CheckOptionValue();
    }

    public ZalbeLiaFeature Feature
    {
      get { return ZalbeLiaFeature.Highlight; }
    }

    public IContextHelper ContextHelper
    {
      get
      {
        // Built on first access so that the virtual GetHighlightBlocks can supply items. For items
        // in groups 1, 1 and 2, the map gets key 1 with two items and key 2 with one item.
        if (helper == null)
        {
          IList<HighlightItem> itemList = GetHighlightBlocks();

          if (itemList != null)
          {
            itemsByGroups = new Dictionary<int, IList<HighlightItem>>();

            foreach (HighlightItem item in itemList)
            {
              IList<HighlightItem> groupItems;
              if (!itemsByGroups.TryGetValue(item.GroupId, out groupItems))
              {
                itemsByGroups[item.GroupId] = groupItems = new List<HighlightItem>();
              }

              groupItems.Add(item);
            }
          }

          helper = new HighlightContextHelper(this, hostManager.LanguageService.NameConverter, host, itemList);
        }
        return helper;
      }
    }

    public EntireContext CurrentContext
    {
      get { return currentContext; }
    }

    public bool SupportPlainText
    {
      get { return false; }
    }

    public int UpdateContextDelay
    {
      get { return HighlightInterval; }
    }

    private bool HighlightAllowed
    {
      get { return hostManager.Mode == HostMode.TextEdit && highlightEnabled; }
    }

    /// <summary>
    /// Narrower than HighlightAllowed. PreviewEvent needs only HighlightAllowed, while drawing and
    /// restarting detection also need the host window to be active.
    /// </summary>
    private bool CanHighlight
    {
      get { return HighlightAllowed && host.IsActive; }
    }

    private void SubscribeEvents(bool subscribe)
    {
      if (subscribe)
      {
        ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);
      }
      else
      {
        ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);
      }
    }

    /// <summary>
    /// The base version returns null, which leaves the helper without a token tree and
    /// itemsByGroups unset. A derived controller overrides this to provide items.
    /// </summary>
    protected virtual IList<HighlightItem> GetHighlightBlocks()
    {
      return null;
    }

    private void CheckOptionValue()
    {
      highlightEnabled = options.EnableHighlightOccurences;
    }

    private void OnOptionsChanged(object sender, OptionsChangedEventArgs args)
    {
      if (disposed)
        return;

      if (args.OptionGroup == options)
      {
        bool oldValue = highlightEnabled;
        CheckOptionValue();

        // Only a switch from enabled to disabled clears markers. CanHighlight is then false, so
        // ResetHiglight does not restart detection.
        if (!highlightEnabled && oldValue)
        {
          ResetHiglight();
        }
      }
    }


    #region IZalbeLiaController Members

    /// <summary>
    /// Returns a priority per event, and larger numbers sort first under PriorityComparer. While
    /// highlighting is allowed, edits and context updates get 100 and insert or rename gets 500.
    /// CaretPositionChanged always gets 100, and every other event gets 0.
    /// </summary>
    public int PreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
      if (HighlightAllowed)
      {
        switch (eventArgs.EventId)
        {
          case "TextChanged":
          case "ItemInserted":
          case "DeleteSymbols":
            return 100;

          case "ContextUpdated":
            return 100;

          case "ItemInserting":
          case "RefactorRename":
            return 500;
        }
      }
      if (eventArgs.EventId == "CaretPositionChanged")
        return 100;

      return 0;
    }

    public bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
      Tracer.WriteInfoLine(String.Format("ZalbeLia (Enter Highlight): process event {0}", eventArgs.EventId));
      try
      {
        // Every handler returns false, so this controller reports no event as handled.
        switch (eventArgs.EventId)
        {
          case "TextChanged":
          case "ItemInserting":
          case "ItemInserted":
          case "DeleteSymbols":
          case "RefactorRename":
            return OnTextChanged(eventArgs);

          case "CaretPositionChanged":
            return OnCaretPositionChanged(eventArgs);

          case "ContextUpdated":
            return OnContextUpdated((ContextUpdatedArgs)eventArgs);

          default:
            return false;
        }
      }
      finally
      {
        Tracer.WriteInfoLine(String.Format("ZalbeLia (Leave Highlight): process event {0}", eventArgs.EventId));
      }
    }

    public event EventHandler UpdateContextDelayChanged;
    #endregion

    private bool OnCaretPositionChanged(ZalbeLiaEventArgs eventArgs)
    {
      // Contains returning 0 is treated as inside. A reset happens only when the caret lies
      // outside every visible marker or no markers are visible, so moving within an occurrence
      // keeps the markers.
      IList<IHighlightTextMarker> markers = highlighter.GetVisibleMarkers("HighlightOccurrencesMarker");

      bool matched = true;
      if (markers != null)
      {
        Point point = host.CaretPosition;
        foreach (IHighlightTextMarker marker in markers)
        {
          if (marker.Span.Contains(point) == 0)
          {
            matched = false;
            break;
          }
        }
      }
      if (matched)
      {
        ResetHiglight();
      }
      return false;
    }

    private bool OnTextChanged(ZalbeLiaEventArgs eventArgs)
    {
      // Edits drop all markers without restarting detection.
      StopHighlight();
      return false;
    }

    private bool OnContextUpdated(ContextUpdatedArgs eventArgs)
    {
      if (CanHighlight)
      {
        currentContext = eventArgs.GetContext(Feature);
        DoHighlight();
      }
      return false;
    }

    private void OnUpdateContextDelayChanged()
    {
      if (UpdateContextDelayChanged != null)
      {
        UpdateContextDelayChanged(this, EventArgs.Empty);
      }
    }

    private void DoHighlight()
    {
      if (currentContext == null || currentContext.SyntaxContext == null) return;

      HighlightContext highlightContext = (HighlightContext)currentContext.SyntaxContext;
      List<TextSpan> textSpanList;
      // A non-null item list from detection selects structural matching of token groups at the
      // word's start. Otherwise the word text is searched line by line.
      if (highlightContext.HighlightItemList != null)
      {
        textSpanList = provider.GetSpans(highlightContext.Start, highlightContext.HighlightItemList, itemsByGroups);
      }
      else
      {
        textSpanList = provider.GetSpans(highlightContext.Text, highlightContext.IsQuoted);
      }

      // The colour is the background of the HighlightReferences entry in the text font-colour
      // options, read again on every highlight.
      Color color = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["HighlightReferences"].BackColor;
      long start = MiscUtils.StartTiming();
      try
      {
        Tracer.WriteInfoLine("Begin highlighting.");
        // Markers are added as one batch. EndUpdate in finally closes the batch even if adding a
        // marker throws.
        highlighter.BeginUpdate();

        foreach (TextSpan span in textSpanList)
        {
          highlighter.AddMarker(new HighlightOccurrencesMarker(span, color));
        }
      }
      finally
      {
        highlighter.EndUpdate();
        double elapsedMilliseconds = MiscUtils.FinishTiming(start);
        Tracer.WriteInfoLine("End highlighting. Highlight time: {0}", elapsedMilliseconds);
      }
    }

    private void StopHighlight()
    {
      highlighter.RemoveMarkers("HighlightOccurrencesMarker");
    }

    private void ResetHiglight()
    {
      StopHighlight();

      // Cancels pending detection, then restarts it at the caret only when highlighting can run.
      hostManager.StopUpdateContext(this);
      if (CanHighlight)
      {
        hostManager.StartUpdateContext(this, host.CaretPosition);
      }
    }

    #region IDisposable Members

    public void Dispose()
    {
      // After Dispose, the disposed flag makes a late OnOptionsChanged return at once.
      StopHighlight();

      SubscribeEvents(false);
      disposed = true;
    }

    #endregion
  }
}
