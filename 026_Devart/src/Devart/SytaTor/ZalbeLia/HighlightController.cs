/*
 * Highlights occurrences of the word under the caret in the SQL text editor, acting as a
 * controller that reacts to editor events. PreviewEvent assigns a priority to each event id, and
 * ProcessEvent routes the event: edits clear the markers, caret moves keep them only while the
 * caret lies inside one, and ContextUpdated stores this feature's context and runs DoTask. DoTask
 * asks OccurrenceFinder for spans, by syntax groups when the context carries highlight items and
 * by regex text search otherwise, then adds one background marker per span. The useHighlight flag,
 * read at construction and on option changes, gates most of this, and Dispose detaches from
 * options so later callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using ContextEvents;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using HighlightMarkers;
using OccurrenceSearch;
using WordDetection;

namespace Devart.SytaTor.ZalbeLia
{
    public class HighlightController : IZalbeLiaController, IDisposable
    {
        private IZalbeLiaWindowHost host;
        private IZalbeLiaEnvironmentDescriptor environment;
        private IHostManager hostManager;
        private ITextHighlighter highliter;
        private ZalbeLiaOptionGroup options;
        private EntireContext currentContext;
        private WordContextDetector contextHelper;
        private OccurrenceFinder helper;
        /// <summary>
        /// Highlight items grouped by GroupId, built once in ContextHelper and handed to the syntax
        /// search; stays null when GetHighlightBlocks returns null.
        /// </summary>
        private Dictionary<int, IList<HighlightItem>> highlightItems;
        /// <summary>
        /// Cached copy of the EnableHighlightOccurences option, refreshed only by UpdateOptions.
        /// </summary>
        private bool useHighlight;
        private bool disposed;
        /// <summary>
        /// Backing delegate for the UpdateContextDelayChanged event.
        /// </summary>
        private EventHandler updateContextDelayChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HighlightController(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager)
        {
            this.host = host;
            this.environment = environment;
            this.hostManager = hostManager;
            highliter = host.TextHighlighter;
            helper = new OccurrenceFinder(host, hostManager.LanguageService.NameConverter);
            // Options come from the factory registered for this environment's FactoryId.
            options = Shell.ServiceManager.GetContainer(environment.FactoryId).Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
            SubscribeEvents(true);
            // Sets useHighlight initially; from then on the OptionsChanged subscription keeps it
            // current.
            UpdateOptions();
        }

        #region IZalbeLiaController members

        public ZalbeLiaFeature Feature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ZalbeLiaFeature.EnterHighlighting; }
        }


        /// <summary>
        /// Built lazily on first access. The highlight blocks are grouped by GroupId, e.g. items
        /// with GroupIds 1, 1, 2 give a list of two and a list of one, and the same flat list goes
        /// to the WordContextDetector.
        /// </summary>
        public IContextHelper ContextHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (contextHelper == null)
                {
                    IList<HighlightItem> itemList = GetHighlightBlocks();
                    // With the base GetHighlightBlocks returning null, highlightItems stays null
                    // and the detector receives null.
                    if (itemList != null)
                    {
                        highlightItems = new Dictionary<int, IList<HighlightItem>>();
                        foreach (HighlightItem item in itemList)
                        {
                            IList<HighlightItem> items;
                            // Creates a group's list the first time its GroupId appears, so items
                            // keep input order within each group.
                            if (!highlightItems.TryGetValue(item.GroupId, out items))
                            {
                                highlightItems[item.GroupId] = items = new List<HighlightItem>();
                            }
                            items.Add(item);
                        }
                    }
                    contextHelper = new WordContextDetector(this, hostManager.LanguageService.NameConverter, host, itemList);
                }
                return contextHelper;
            }
        }

        public EntireContext CurrentContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return currentContext; }
        }


        public bool SupportPlainText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }


        public int UpdateContextDelay
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 1000; }
        }



        /// <summary>
        /// True only in SQL text editor mode with highlighting enabled; IsActive additionally needs
        /// the host window to be active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsControllerActive()
        {
            return (hostManager.Mode == ExecutionMode.SqlTextEditor && useHighlight);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsActive()
        {
            return IsControllerActive() && host.IsActive;
        }

        #endregion


        /// <summary>
        /// Adds or removes the same handler, so Dispose can detach exactly what the constructor
        /// attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
                ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
            else
                ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
        }


        /// <summary>
        /// Overridable source of syntax highlight blocks; the base returns null, leaving
        /// highlightItems null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IList<HighlightItem> GetHighlightBlocks()
        {
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateOptions()
        {
            useHighlight = options.EnableHighlightOccurences;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            // After Dispose, option callbacks do nothing.
            if (disposed)
                return;

            SettingsRefresher.LogOptionsChanged();

            // Reacts only to this feature's own option group.
            if (e.OptionGroup == options)
            {
                // The old value is kept so that switching highlighting from on to off clears the
                // markers and stops the context update; switching it on needs no reset here.
                var useHighlight = this.useHighlight;
                UpdateOptions();
                if (this.useHighlight == false && useHighlight == true)
                    ResetHiglight();
            }
        }


        /// <summary>
        /// Returns a priority, with 0 meaning no interest. While active, edits and ContextUpdated
        /// get 100 and ItemInserting and RefactorRename get 500.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            if (IsControllerActive())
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
                        return 500;
                    case "RefactorRename":
                        return 500;
                }
            }

            // CaretPositionChanged is claimed even when inactive, so ProcessEvent can still clear
            // leftover markers.
            if (eventArgs.EventId == "CaretPositionChanged")
                return 100;

            return 0;
        }


        /// <summary>
        /// Returns false for every event id, and the finally block traces leaving even when a
        /// handler throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            Tracer.WriteInfoLine("ZalbeLia (Enter Highlight): process event {0}", eventArgs.EventId);
            try
            {
                switch (eventArgs.EventId)
                {
                    case "TextChanged":
                    case "ItemInserted":
                    case "ItemInserting":
                    case "DeleteSymbols":
                    case "RefactorRename":
                        // Edit events clear markers whether or not the controller is active.
                        return OnClearHighlightEvent(eventArgs);
                    case "CaretPositionChanged":
                        if (IsControllerActive())
                        {
                            return HighlightBlock(eventArgs);
                        }
                        ClearHighlight();
                        return false;
                    case "ContextUpdated":
                        // The cast assumes that any event with this id is a
                        // ContextUpdatedEventArgs.
                        return HightlightBlocks((ContextUpdatedEventArgs)eventArgs);
                }

                return false;
            }
            finally
            {
                Tracer.WriteInfoLine("ZalbeLia (Leave Highlight): process event {0}", eventArgs.EventId);
            }
        }

        #region private

        /// <summary>
        /// Keeps the markers while the caret lies inside one of them (Contains returning 0);
        /// otherwise it resets them. With no visible markers, toReset stays true, so every caret
        /// move starts a fresh context update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool HighlightBlock(ZalbeLiaEventArgs args)
        {
            var markers = highliter.GetVisibleMarkers("HighlightOccurrencesMarker");
            var toReset = true;

            if (markers != null)
            {
                Point caret = host.CaretPosition;
                foreach (var marker in markers)
                {
                    if (marker.Span.Contains(caret) == 0)
                    {
                        toReset = false;
                        break;
                    }
                }
            }

            if (toReset)
            {
                ResetHiglight();
            }

            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        bool OnClearHighlightEvent(ZalbeLiaEventArgs args)
        {
            ClearHighlight();
            return false;
        }

        /// <summary>
        /// Works only while the host is active: takes this feature's context out of the event's map
        /// and highlights it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool HightlightBlocks(ContextUpdatedEventArgs args)
        {
            if (IsActive())
            {
                currentContext = args.GetContext(Feature);
                DoTask();
            }
            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void RaiseUpdateContext()
        {
            if (updateContextDelayChanged != null)
                updateContextDelayChanged(this, EventArgs.Empty);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void DoTask()
        {
            // There is nothing to highlight without a syntax context.
            if (currentContext == null || currentContext.SyntaxContext == null)
                return;
            // The cast assumes the context detector produced a WordSyntaxContext.
            WordSyntaxContext sourceContext = (WordSyntaxContext)currentContext.SyntaxContext;

            List<TextSpan> selectedSpans;
            // Uses the syntax search when the context has highlight items, matching whole token
            // groups through highlightItems; otherwise it runs a regex search of every line for
            // the word's text.
            if (sourceContext.GetHighlightItems() != null)
                selectedSpans = helper.FindSyntaxOccurrences(sourceContext.Start, sourceContext.GetHighlightItems(), highlightItems);
            else
                selectedSpans = helper.FindTextOccurrences(sourceContext.Text, sourceContext.IsQuoted);

            // The marker color is the background of the HighlightReferences entry in the font
            // color options.
            Color backColor = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["HighlightReferences"].BackColor;

            long h = MiscUtils.StartTiming();
            try
            {
                Tracer.WriteInfoLine("Begin highlighting.");
                // Markers are added on top of any existing ones; clearing happens in ResetHiglight
                // and on edit events.
                highliter.BeginUpdate();
                foreach (TextSpan span in selectedSpans)
                {
                    highliter.AddMarker(new OccurrenceMarker(span, backColor));
                }
            }
            finally
            {
                // EndUpdate sits in finally, so the highlighter leaves update mode and the time is
                // traced even if adding a marker fails.
                highliter.EndUpdate();
                double dt = MiscUtils.FinishTiming(h);
                Tracer.WriteInfoLine("End highlighting. Highlight time: {0}", dt);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void ClearHighlight()
        {
            // Removes markers by the name OccurrenceMarker passes to its base, so only occurrence
            // highlights are removed.
            highliter.RemoveMarkers("HighlightOccurrencesMarker");
        }


        /// <summary>
        /// Clears markers and cancels this controller's pending context update, then restarts it at
        /// the caret only if still active; when inactive, only the clearing remains.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ResetHiglight()
        {
            ClearHighlight();
            hostManager.StopUpdateContext(this);
            if (IsActive())
                hostManager.StartUpdateContext(this, host.CaretPosition);
        }

        #endregion

        #region IDisposable Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Clears markers and detaches from options before setting disposed, which turns any
            // later option callback into a no-op.
            ClearHighlight();
            SubscribeEvents(false);
            disposed = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Explicit accessors that store handlers in updateContextDelayChanged.
        /// </summary>
        public event EventHandler UpdateContextDelayChanged { [MethodImpl(MethodImplOptions.NoInlining)]add { updateContextDelayChanged += value; } [MethodImpl(MethodImplOptions.NoInlining)]remove { updateContextDelayChanged -= value; } }

        #endregion
    }
}
