/*
 * Highlights every occurrence of the identifier under the caret. SqlHighlightController gives
 * PreviewEvent priorities, removes markers on edits, and clears and restarts context detection
 * when the caret leaves every visible marker. On ContextUpdated it takes the HighlightContext
 * built by ContextHelper and adds a marker for each span HighlightProvider finds. ContextHelper
 * only starts detection when a non-whitespace character touches the caret. HighlightProvider turns
 * the word into a case-insensitive regex and scans the text line by line. An options change can
 * disable the feature, and disabling it clears the highlights.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.LanguageService;
using ServiceManager = Devart.Shell.ServiceManager;
using IocContainerExtentions = Devart.Shell.IocContainerExtentions;

using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace Devart.SytaTor.ZalbeLia
{
  class SqlHighlightController : IZalbeLiaController, IDisposable
  {
    private const string TracerSource = "ZalbeLia (Enter Highlight)";
    private const string TracerLeaveSource = "ZalbeLia (Leave Highlight)";
    private const string HighlightReferencesMarker = "HighlightOccurrencesMarker";
    /// <summary>
    /// These are the priorities returned from PreviewEvent; ItemInserting gets the higher value.
    /// </summary>
    private const int ClearLowPriority = 100;
    private const int ClearAfterAccepted = 500;

    private IZalbeLiaWindowHost _host;
    private IZalbeLiaEnvironmentDescriptor _settings;
    private IHostManager _manager;
    private ITextHighlighter _highlightter;
    private ZalbeLiaOptionGroup _completeOptions;
    private EntireContext _currentContext;
    private ContextHelper _contextHelper;
    private HighlightProvider _provider;
    /// <summary>
    /// Mirrors the EnableHighlightOccurences option. IsEnable additionally requires the manager to
    /// be in Auto mode.
    /// </summary>
    private bool _isEnable;
    private bool _disposed;

    public SqlHighlightController(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor settings, IHostManager manager)
    {
      _host = host;
      _settings = settings;
      _manager = manager;
      _highlightter = host.TextHighlighter;
      _contextHelper = new ContextHelper(this, manager.LanguageService.NameConverter, host);
      _provider = new HighlightProvider(host, manager.LanguageService.NameConverter);
      _completeOptions = ServiceManager.GetContainer(settings.FactoryId).Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;

      SubscribeToOptionChanged(true);
      LoadOptions();
    }

    #region IZalbeLiaController implementation
    public ZalbeLiaFeature Feature
    {
      get { return ZalbeLiaFeature.HighlightOccurences; }
    }

    public IContextHelper ContextHelper
    {
      get { return _contextHelper; }
    }

    public EntireContext CurrentContext
    {
      get { return _currentContext; }
    }

    public int UpdateViewModelDelay
    {
      get { return 1000; }
    }

    private bool IsEnable
    {
      get { return _manager.Mode == HostMode.Auto && _isEnable; }
    }

    private bool IsAllowedHost
    {
      get { return IsEnable && _host.IsActive; }
    }

    /// <summary>
    /// Returns 0 when the feature is disabled or the event is not one this controller handles.
    /// Every handled event returns ClearLowPriority except ItemInserting.
    /// </summary>
    public int PreviewEvent(ZalbeLiaEventArgs args)
    {
      if (IsEnable)
      {
        switch (args.EventId)
        {
        case "TextChanged":
        case "ItemInserted":
        case "DeleteSymbols":
          return ClearLowPriority;

        case "CaretPositionChanged":
          return ClearLowPriority;

        case "ContextUpdated":
          return ClearLowPriority;

        case "ItemInserting":
          return ClearAfterAccepted;

        default:
          break;
        }
      }
      return 0;
    }

    /// <summary>
    /// Every branch returns false. The leave trace sits in finally so that it is written even when
    /// a handler throws. A "ContextUpdated" event that is not a ContextUpdatedEventArgs fails at
    /// the cast.
    /// </summary>
    public bool ProcessEvent(ZalbeLiaEventArgs args)
    {
      Tracer.WriteInfoLine(
        string.Format("{0}: process event {1}", TracerSource, args.EventId));
      try
      {
         switch (args.EventId)
        {
        case "TextChanged":
        case "ItemInserting":
        case "ItemInserted":
        case "DeleteSymbols":
          return ProcessEditAction(args);
        
        case "CaretPositionChanged":
          return ProcessCaretPositionChanged(args);
        
        case "ContextUpdated":
          return ProcessContextUpdated((App.Events.ContextUpdatedEventArgs)args);
        
        default:
          break;
        }
        return false;
      }
      finally
      {
        Tracer.WriteInfoLine(
          string.Format("{0}: process event {1}", TracerLeaveSource, args.EventId));
      }
    }

    public event EventHandler UpdateViewModelDelayChanged;

    #endregion

    /// <summary>
    /// Hooks the global options event. Dispose calls this with false to detach the handler.
    /// </summary>
    private void SubscribeToOptionChanged(bool subscribe)
    {
      if (subscribe)
        ServiceManager.Options.OptionsChanged += OnOptionsChanged;
      else
        ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
    }

    private void LoadOptions()
    {
      _isEnable = _completeOptions.EnableHighlightOccurences;
    }

    /// <summary>
    /// Ignores options events after Dispose. OptionsCache is reset for every options change, before
    /// the group is checked. Only a change from enabled to disabled triggers Cleanup; turning the
    /// option on waits for the next context update.
    /// </summary>
    private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
    {
      if (_disposed)
        return;
      OptionsCache.Reset();

      if (e.OptionGroup == _completeOptions)
      {
        bool prevIsEnable = _isEnable;
        LoadOptions();

        if (!_isEnable && prevIsEnable)
          Cleanup();
      }
    }

    /// <summary>
    /// Keeps the markers while any visible marker's Contains returns 0 for the caret. If no visible
    /// marker does, or the marker list is null, it runs Cleanup so detection restarts at the new
    /// position.
    /// </summary>
    private bool ProcessCaretPositionChanged(ZalbeLiaEventArgs args)
    {
      IList<IHighlightTextMarker> visibleMarkers
        = _highlightter.GetVisibleMarkers(HighlightReferencesMarker);

      bool clean = true;

      if ((visibleMarkers != null))
      {
        Point caretPos = _host.CaretPosition;
        for (int i = 0; i < visibleMarkers.Count; i++)
        {
          IHighlightTextMarker marker = visibleMarkers[i];
          if (marker.Span.Contains(caretPos) == 0)
          {
            clean = false;
            break;
          }
        }
      }

      if (clean)
        Cleanup();

      return false;
    }

    /// <summary>
    /// Any edit only removes markers; detection is not restarted here.
    /// </summary>
    private bool ProcessEditAction(ZalbeLiaEventArgs args)
    {
      CleanupMarkers();
      return false;
    }

    /// <summary>
    /// Stores the context for this feature and highlights at once, but only when the host is active
    /// and the feature is enabled.
    /// </summary>
    private bool ProcessContextUpdated(App.Events.ContextUpdatedEventArgs args)
    {
      if( IsAllowedHost && IsEnable )
      {
        _currentContext = args.GetContext(Feature);
        UpdateContextDelayed();
      }

      return false;
    }

    /// <summary>
    /// A null syntax context means no word was detected, and nothing is highlighted. Existing
    /// markers are not removed here, since the edit and Cleanup paths do that. The colour is read
    /// from the "HighlightReferences" font setting on every run.
    /// </summary>
    private void UpdateContextDelayed()
    {
      if (_currentContext == null || _currentContext.SyntaxContext == null)
        return;

      HighlightContext context = (HighlightContext)_currentContext.SyntaxContext;
      List<TextSpan> occurrences = _provider.FindOccurrences(context.Text, context.IsQuoted);

      Color color = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue(
        "Text", "FontColorsOptions"))["HighlightReferences"].BackColor;
      long tick = MiscUtils.StartTiming();

      try
      {
        Tracer.WriteInfoLine("Begin highlighting.");
        _highlightter.BeginUpdate();

        foreach(TextSpan ts in occurrences)
          _highlightter.AddMarker(new HighlightOccurrencesMarkerClass(ts, color));

      }
      finally
      {
        double result = MiscUtils.FinishTiming(tick);
        Tracer.WriteInfoLine("End highlighting. Highlight time: {0}", result);

        // Placed in finally so that BeginUpdate is always paired with EndUpdate, even when adding
        // a marker throws.
        _highlightter.EndUpdate();
      }
    }

    private void CleanupMarkers()
    {
      _highlightter.RemoveMarkers(HighlightReferencesMarker);
    }

    /// <summary>
    /// Removes the markers and stops this controller's pending context updates. If the host is
    /// active and the feature is enabled, it then restarts detection at the current caret.
    /// </summary>
    private void Cleanup()
    {
      CleanupMarkers();
      _manager.StopUpdateContext(this);

      if (IsAllowedHost)
        _manager.StartUpdateContext(this, _host.CaretPosition);
    }

    /// <summary>
    /// The handler is detached before _disposed is set; an event already in flight still sees the
    /// flag and returns early.
    /// </summary>
    public void Dispose()
    {
      CleanupMarkers();
      SubscribeToOptionChanged(false);
      _disposed = true;
    }
  }

  class ContextHelper : ContextHelperBase
  {
    IZalbeLiaWindowHost _host;
    /// <summary>
    /// Timing token started in CreateState and read in CreateSyntaxContext, so those two calls are
    /// expected in that order.
    /// </summary>
    long _token = -1;

    public ContextHelper(IZalbeLiaController cntr, ISchemaObjectNameConverter nameConverter, IZalbeLiaWindowHost host)
      : base(cntr, nameConverter)
    {
      _host = host;
    }

    /// <summary>
    /// Bounds-checked test: an index outside the line gives false rather than throwing.
    /// </summary>
    private bool IsOperationChar(string line, int index)
    {
      return index >= 0 && line.Length > index && !char.IsWhiteSpace(line, index);
    }

    /// <summary>
    /// Checks the characters on both sides of the caret. Example: in "select id" with caret X = 6,
    /// index 6 is a space but index 5 is 't', so the result is true. A caret between two spaces, or
    /// on an empty line, gives false.
    /// </summary>
    public override bool PreUpdateCheck(Point caretPosition)
    {
      string line = _host.GetLine(caretPosition.Y);
      int prevIndex = caretPosition.X - 1;
      int index = caretPosition.X;
      return !string.IsNullOrEmpty(line) &&
        (IsOperationChar(line, prevIndex) || IsOperationChar(line, index));
    }

    public override IContextDetectorState CreateState(ISyntaxSchema schema)
    {
      _token = MiscUtils.StartTiming();
      Tracer.WriteInfoLine("Detecting word under cursor");

      return new HighlightContextDetectorState(schema);
    }

    /// <summary>
    /// lexerPosition is always set to the caret's offset. A context is built only when the detector
    /// found a token start. A quoted word also needs the closing quote as its last character, so a
    /// half-typed quoted name yields null.
    /// </summary>
    public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state,
      Point caretPosition, SqlLexer lexer, out int lexerPosition)
    {
      HighlightContextDetectorState cState = (HighlightContextDetectorState)state;
      HighlightContext context = null;
      lexerPosition = lexer.StringList.GetOffset(caretPosition);

      if (cState.TokenStart != null)
      {
        if (!cState.IsQuoted ||
          cState.Text[cState.Text.Length - 1] == nameConverter.IdentQuoteEnd)
        {
          context = new HighlightContext(cState.Text, cState.IsQuoted, 
            cState.TokenStart.Start, cState.TokenStart.End);
        }
      }

      double result = MiscUtils.FinishTiming(_token);
      Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", cState.Text, result);

      return context;
    }

    /// <summary>
    /// The highlighter only needs the word, so code context detection is skipped.
    /// </summary>
    public override bool NeedDetectCodeContext(ISyntaxContext context)
    {
      return false;
    }

    /// <summary>
    /// Treats every detection as a change, so a fresh context is always handed on.
    /// </summary>
    public override bool IsContextChanged(ISyntaxContext syntaxContext,
      ICodeContext codeContext, ContextStatus status)
    {
      return true;
    }
  }

  class HighlightContext : SyntaxContext
  {
    private bool _isQuoted;
    /// <summary>
    /// The word becomes the single search criterion and the token end is the base position; Start
    /// is set to the token start.
    /// </summary>
    public HighlightContext(string word, bool isQuoted, Point start, Point end)
        : base(new List<string>() { word }, end)
    {
      _isQuoted = isQuoted;
      Start = start;
    }

    public bool IsQuoted
    {
      get { return _isQuoted; }
    }

    public string Text
    {
      get { return SearchCriteria[0]; }
    }
  }

  class HighlightProvider
  {
    IZalbeLiaWindowHost _host;
    ISchemaObjectNameConverter _nameConverter;
    /// <summary>
    /// Matches a one-character string only when that character is a word character (letter, digit
    /// or underscore).
    /// </summary>
    Regex _wordBoaderTest = new Regex(@"\b");

    public HighlightProvider(IZalbeLiaWindowHost host, ISchemaObjectNameConverter nameConverter)
    {
      _host = host;
      _nameConverter = nameConverter;
    }

    private bool CreatePattern(string word, bool isQuoted, out string pattern)
    {
      string _word = word;
      pattern = string.Empty;

      if (isQuoted)
        _word = _nameConverter.ClearQuotes(word);
      
      if (string.IsNullOrEmpty(_word))
        return false;

      StringBuilder builder = new StringBuilder(_word.Length * 2);
      const string specialChars = ".$^{[(|)*+?\\";
      for (int i = 0; i < _word.Length; i++)
      {
        char ch = _word[i];
        if (specialChars.IndexOf(ch) >= 0)
          builder.Append('\\');
        builder.Append(ch);
      }
      _word = builder.ToString();

      string cs = GetBoader(_word[0]);
      string ce = GetBoader(_word[_word.Length - 1]);

      pattern = string.Format(CultureInfo.InvariantCulture, 
        @"\B\[{0}\]\B" + "|" + @"{1}(?<!@){0}{2}", _word, cs, ce);

      return true;
    }

    /// <summary>
    /// A word character gets \b and any other character gets \B. This way a word starting with a
    /// symbol such as '#' still anchors next to the surrounding text.
    /// </summary>
    private string GetBoader(char ch)
    {
      bool isAlNum = _wordBoaderTest.Match(ch.ToString()).Success;
      return isAlNum ? @"\b" : @"\B";
    }

    /// <summary>
    /// Matching is case-insensitive and done line by line, so a match never spans lines. Each match
    /// becomes a one-line span from its index to index plus length. An empty list is returned when
    /// no pattern could be built.
    /// </summary>
    public List<TextSpan> FindOccurrences(string word, bool isQuoted)
    {
      long tick = MiscUtils.StartTiming();
      Tracer.WriteInfoLine("Start search occurrencies");

      List<TextSpan> res = new List<TextSpan>();
      string pattern;
      if (CreatePattern(word, isQuoted, out pattern))
      {
        Tracer.WriteInfoLine("Search pattern: {0}", pattern);
        Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
        int count = _host.LinesCount;
        for (int i = 0; i < count; i++)
        {
          string line = _host.GetLine(i);
          MatchCollection matches = regex.Matches(line);
          foreach(Match match in matches)
          {
            Point p1 = new Point(match.Index, i);
            res.Add(new TextSpan(p1.X, p1.Y, p1.X + match.Length, p1.Y));
          }
        }
      }

      double result = MiscUtils.FinishTiming(tick);
      Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", result);

      return res;
    }
  }
}
