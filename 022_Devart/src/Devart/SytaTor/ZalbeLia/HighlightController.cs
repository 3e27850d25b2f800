/*
 * Drives the highlight-occurrences feature for an editor window by reacting to host events.
 * PreviewEvent tells the host how long to wait before each event, and ProcessEvent routes it.
 * Edits clear markers. Caret moves outside the current markers stop and restart the host's context
 * update. A ContextUpdated event stores the detected context and marks each occurrence span.
 * Insert-column spans are fetched separately through an async lookup, cached in insertColumnsInfo,
 * and reused until the caret leaves the current span or the text changes. Highlighting works only
 * in SQL editor mode with the option enabled, and turning the option off clears markers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using ysxA;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace Devart.SytaTor.ZalbeLia;

public class HighlightController : IZalbeLiaController, IDisposable
{
    private readonly Devart.SytaTor.IZalbeLiaWindowHost windowHost;

    private readonly IHostManager hostManager;

    private readonly ITextHighlighter textHighlighter;

    private readonly ZalbeLiaOptionGroup options;

    private readonly ysxA.HighlightContextHelper contextHelper;

    private readonly ysxA.Vsoe occurrenceFinder;

    /// <summary>
    /// Highlight items keyed by GroupId and passed to the occurrence lookup; null when
    /// GetHighlightBlocks returns null, as the base implementation does.
    /// </summary>
    private readonly Dictionary<int, IEnumerable<HighlightItem>> highlightGroups;

    private EntireContext currentContext;

    private bool highlightEnabled;

    private bool isDisposed;

    /// <summary>
    /// Non-null only while an insert-column lookup is being awaited, so a second call during that
    /// time does not start another lookup.
    /// </summary>
    private Task<ysxA.gsom.sshM> insertColumnsTask;

    /// <summary>
    /// Cached insert-column result; reset on any text edit, when the caret leaves its current span,
    /// and when a lookup throws.
    /// </summary>
    private ysxA.gsom.sshM insertColumnsInfo;

    public HighlightController(Devart.Shell.IIocContainer container, Devart.SytaTor.IZalbeLiaWindowHost host, Devart.SytaTor.IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager)
    {
        windowHost = host;
        this.hostManager = hostManager;
        textHighlighter = host.TextHighlighter;
        occurrenceFinder = new ysxA.Vsoe(host, ServiceManager.GetService<Devart.SytaTor.ILanguageService>());
        IZalbeLiaFactory factory = container.Resolve<IZalbeLiaFactory>();
        options = factory.Options as ZalbeLiaOptionGroup;
        // This virtual call runs during construction, after the host, highlighter, finder and
        // options fields are set but before highlightGroups and contextHelper are. The same list
        // feeds both of them.
        IList<HighlightItem> highlightBlocks = GetHighlightBlocks();
        highlightGroups = highlightBlocks != null
            ? highlightBlocks.GroupBy(item => item.GroupId).ToDictionary(group => group.Key, group => (IEnumerable<HighlightItem>)group)
            : null;
        contextHelper = (ysxA.HighlightContextHelper)factory.CreateObject(ZalbeLiaObjectType.HighlightContextHelper, new object[] { this, host, highlightBlocks });
        SubscribeToOptions(true);
        // Reads the initial enabled flag; later changes arrive through OnOptionsChanged.
        LoadOptions();
    }

    public ZalbeLiaFeature Feature => ZalbeLiaFeature.HighlightOccurrences;

    public IContextHelper ContextHelper => contextHelper;

    public EntireContext CurrentContext => currentContext;

    public bool SupportPlainText => false;

    public int UpdateViewModelDelay => 1000;

    public event EventHandler UpdateViewModelDelayChanged;

    /// <summary>
    /// Enabled only in SqlEditor host mode; any other mode reports false whatever the option says.
    /// </summary>
    private bool IsHighlightEnabled
    {
        get
        {
            if (hostManager.Mode == HostMode.SqlEditor)
            {
                return highlightEnabled;
            }

            return false;
        }
    }

    /// <summary>
    /// Also needs the window host to be active; this gates restarting context updates and applying
    /// new highlights.
    /// </summary>
    private bool IsHighlightActive
    {
        get
        {
            if (IsHighlightEnabled)
            {
                return windowHost.IsActive;
            }

            return false;
        }
    }

    private void SubscribeToOptions(bool subscribe)
    {
        if (subscribe)
        {
            ServiceManager.Options.OptionsChanged += OnOptionsChanged;
        }
        else
        {
            ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
        }
    }

    protected virtual IList<HighlightItem> GetHighlightBlocks()
    {
        return null;
    }

    private void LoadOptions()
    {
        highlightEnabled = options.EnableHighlightOccurences;
    }

    /// <summary>
    /// Only changes to this controller's own option group matter, and only an on-to-off transition
    /// acts. RestartUpdateContext then clears markers and stops the update without restarting it,
    /// since the flag is now off. Turning the option on does nothing here; highlights return with
    /// the next caret or text event.
    /// </summary>
    private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
    {
        if (!isDisposed && e.OptionGroup == options)
        {
            bool wasEnabled = highlightEnabled;
            LoadOptions();
            if (!highlightEnabled && wasEnabled)
            {
                RestartUpdateContext();
            }
        }
    }

    /// <summary>
    /// Returns a delay in milliseconds. With highlighting enabled, RefactorRename or ItemInserting
    /// give 500, and TextChanged, ItemInserted, DeleteSymbols or ContextUpdated give 100.
    /// CaretPositionChanged gives 100 whether enabled or not. Any other event gives 0.
    /// </summary>
    public int PreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
        if (IsHighlightEnabled)
        {
            switch (eventArgs.EventId)
            {
                case "RefactorRename":
                case "ItemInserting":
                    return 500;
                case "TextChanged":
                case "ItemInserted":
                case "DeleteSymbols":
                    return 100;
                case "ContextUpdated":
                    return 100;
            }
        }

        if (!(eventArgs.EventId == "CaretPositionChanged"))
        {
            return 0;
        }

        return 100;
    }

    /// <summary>
    /// Each handler returns false, so the result is false for every event. Edit events reach
    /// OnTextChanged even when highlighting is disabled, so stale markers and cache are cleared
    /// regardless. Caret events are handled only when enabled.
    /// </summary>
    public bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
        Tracer.WriteInfoLine($"ZalbeLia (Enter Highlight): process event {eventArgs.EventId}");
        try
        {
            switch (eventArgs.EventId)
            {
                case "TextChanged":
                case "ItemInserting":
                case "ItemInserted":
                case "DeleteSymbols":
                case "RefactorRename":
                    return OnTextChanged(eventArgs);
                case "CaretPositionChanged":
                    return IsHighlightEnabled && OnCaretPositionChanged(eventArgs);
                case "ContextUpdated":
                    // The cast assumes ContextUpdated events are raised with JsWI arguments.
                    return OnContextUpdated((ysxA.JsWI)eventArgs);
            }

            return false;
        }
        finally
        {
            Tracer.WriteInfoLine($"ZalbeLia (Leave Highlight): process event {eventArgs.EventId}");
        }
    }

    private bool OnCaretPositionChanged(ZalbeLiaEventArgs eventArgs)
    {
        IList<IHighlightTextMarker> visibleMarkers = textHighlighter.GetVisibleMarkers("HighlightOccurrencesMarker");
        Point caretPosition = windowHost.CaretPosition;
        // True only when the cached info, its cshp() result and its span all exist and the caret
        // is outside the span; a null anywhere yields false.
        bool caretLeftInsertSpan = insertColumnsInfo?.cshp()?.CurrentSpan?.Contains(windowHost.CaretPosition) == false;
        bool caretInsideMarkers = false;
        if (visibleMarkers != null)
        {
            foreach (ysxA.OccurrenceMarker item in visibleMarkers.OfType<ysxA.OccurrenceMarker>())
            {
                if (item.Span.Contains(caretPosition))
                {
                    caretInsideMarkers = true;
                    break;
                }
            }
        }

        // When the caret has left the active insert-column span, the cached spans are dropped so
        // they are looked up again for the new position.
        if (caretLeftInsertSpan)
        {
            insertColumnsInfo = null;
        }

        {
            // Detection restarts when the caret is outside every visible occurrence marker or in
            // block selection; moving inside a marker leaves current highlights.
            if (!caretInsideMarkers || windowHost.IsBlockSelection)
            {
                RestartUpdateContext();
            }

            // Runs in every case, so insert-column markers follow the caret even when occurrence
            // highlights stay.
            HighlightInsertColumns();
        }

        return false;
    }

    /// <summary>
    /// An edit shifts span positions, so the cache and both marker kinds are dropped first. Caret
    /// handling then restarts detection only when highlighting is active.
    /// </summary>
    private bool OnTextChanged(ZalbeLiaEventArgs eventArgs)
    {
        insertColumnsInfo = null;
        RemoveMarkers();
        if (IsHighlightActive)
        {
            OnCaretPositionChanged(eventArgs);
        }

        return false;
    }

    /// <summary>
    /// The context for this feature is taken from the event and turned into markers. When inactive,
    /// the event is ignored and the old context kept.
    /// </summary>
    private bool OnContextUpdated(ysxA.JsWI eventArgs)
    {
        if (IsHighlightActive)
        {
            currentContext = eventArgs.nsW2(Feature);
            HighlightOccurrences();
        }

        return false;
    }

    private void OnUpdateContextDelayChanged()
    {
        UpdateViewModelDelayChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Markers are added between BeginUpdate and EndUpdate, and the elapsed time is traced even if
    /// adding fails.
    /// </summary>
    private void HighlightOccurrences()
    {
        Color backColor = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["HighlightReferences"].BackColor;
        List<TextSpan> list = GetOccurrenceSpans();
        long num = MiscUtils.StartTiming();
        try
        {
            Tracer.WriteInfoLine("Begin highlighting.");
            textHighlighter.BeginUpdate();
            // Refreshes insert-column markers in the same pass. Being async void, it runs
            // synchronously until its first await.
            HighlightInsertColumns();
            foreach (TextSpan item in list)
            {
                textHighlighter.AddMarker(new ysxA.OccurrenceMarker(item, backColor));
            }
        }
        finally
        {
            textHighlighter.EndUpdate();
            double time = MiscUtils.FinishTiming(num);
            Tracer.WriteInfoLine("End highlighting. Highlight time: {0}", time);
        }
    }

    /// <summary>
    /// async void, so callers neither wait for it nor see its errors; lookup failures are caught
    /// and traced here.
    /// </summary>
    private async void HighlightInsertColumns()
    {
        Point pt = windowHost.CaretPosition;
        // Leaves existing markers in place when a cached span exists and the caret is outside it.
        // OnCaretPositionChanged clears the cache in that case before calling here.
        if (insertColumnsInfo?.cshp()?.CurrentSpan?.Contains(pt) == false)
        {
            return;
        }

        textHighlighter.RemoveMarkers("HighlightInsertColumnsMarker");
        SortedList<string, ColoredElement> sortedList = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
        Color backColor = sortedList["SnippetField"].BackColor;
        // A new lookup is needed when nothing is cached or FshC rejects the caret position.
        if (insertColumnsInfo == null || !insertColumnsInfo.FshC(pt))
        {
            if (insertColumnsTask != null)
            {
                // A lookup is already running, and that call adds markers when it completes. Until
                // then the markers removed above stay gone.
                return;
            }

            try
            {
                insertColumnsTask = occurrenceFinder.NsoF();
                insertColumnsInfo = await insertColumnsTask;
            }
            catch (Exception ex)
            {
                insertColumnsInfo = null;
                Tracer.WriteInfoLine("Insert columns lookup failed: {0}", ex.Message);
            }
            finally
            {
                insertColumnsTask = null;
            }

            // The controller may have been disposed during the await; see the ordering of the flag
            // in Dispose.
            if (isDisposed)
            {
                return;
            }

            {
                // The caret may have moved during the await, so Osha gets the current position.
                pt = windowHost.CaretPosition;
            }
        }

        if (insertColumnsInfo != null)
        {
            insertColumnsInfo.Osha(pt);
            if (insertColumnsInfo.cshp() != null)
            {
                textHighlighter.BeginUpdate();
                try
                {
                    foreach (TextSpan span in insertColumnsInfo.cshp().Spans)
                    {
                        textHighlighter.AddMarker(new ysxA.ysQh(span, backColor));
                    }
                }
                finally
                {
                    textHighlighter.EndUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty list when no syntax context was detected. With vso2() null, Dso4 looks up
    /// by the word text and its quoted flag. Otherwise OsoG uses the start position, vso2() and
    /// highlightGroups, which may be null.
    /// </summary>
    private List<TextSpan> GetOccurrenceSpans()
    {
        if (currentContext == null || currentContext.SyntaxContext == null)
        {
            return new List<TextSpan>();
        }

        qsqU qsqU = (qsqU)currentContext.SyntaxContext;
        if (qsqU.vso2() == null)
        {
            return occurrenceFinder.Dso4(qsqU.Text, qsqU.IsQuoted);
        }

        return occurrenceFinder.OsoG(qsqU.Start, qsqU.vso2(), highlightGroups);
    }

    private void RemoveMarkers()
    {
        textHighlighter.RemoveMarkers("HighlightOccurrencesMarker");
        textHighlighter.RemoveMarkers("HighlightInsertColumnsMarker");
    }

    /// <summary>
    /// Always clears markers and stops the host's pending update; a new update at the caret starts
    /// only while highlighting is active.
    /// </summary>
    private void RestartUpdateContext()
    {
        RemoveMarkers();
        hostManager.StopUpdateViewModel(this);
        if (IsHighlightActive)
        {
            hostManager.StartUpdateViewModel(this, windowHost.CaretPosition);
        }
    }

    public void Dispose()
    {
        RemoveMarkers();
        SubscribeToOptions(false);
        occurrenceFinder.Dispose();
        // Set last; an insert-column lookup that finishes afterwards sees it and adds no markers.
        isDisposed = true;
    }
}
