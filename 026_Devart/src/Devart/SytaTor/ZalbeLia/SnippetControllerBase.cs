/*
 * Inserts code snippets into an editor host and then runs an editing mode in which the snippet's
 * macro fields are highlighted and kept in sync. InsertSnippet stores a SnippetNavigator in
 * snippetData and gets the text and macros from the subclass's GenerateSnippetResult. It then
 * replaces the text, and if there are macros, StartEditingMode turns them into highlighter
 * markers. While editing, ProcessEvent sends Enter to ApplyChanges, which copies the current
 * field's text to its references and ends the mode. It sends TextChanged to
 * ProceedMarkerChangeOnEditing, which shifts spans or ends the mode when an edit falls outside the
 * snippet. Highlighter events for removed or growing markers are handled while the controller
 * lives, and the SnippetInserting and IgnoreTextChanges flags live on the host's event chain so
 * the controller can recognise events caused by its own edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Interfaces;
using NavigableSnippets;
using SmartTagUi;
using SnippetMarkers;
using SnippetNavigation;
using Snippets.Completion;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Subclasses must supply GenerateSnippetResult and may override BeforeInsert, CanApply,
  /// OnTabPressed, WindowShowMode, IsEditingMode and the edit steps below.
  /// </summary>
  public abstract class SnippetControllerBase : ControllerBase
  {
    #region Fields

    private SmartTagWindow window;
    private SnippetContextHelper contextHelper;
    /// <summary>
    /// Non-null only while a snippet is being inserted or edited; EndEditingMode and a macro-free
    /// insertion set it back to null, and several members below dereference it without a check.
    /// </summary>
    private SnippetNavigator snippetData;
    /// <summary>
    /// True only while RemoveNavigableMarker swaps a dependent marker for a new master, so
    /// OnMarkerRemoved ignores the removal that swap raises.
    /// </summary>
    private bool ownerTextChanged = false;

    #endregion

    #region Abstract members
    /// <summary>
    /// The returned CursorOffset is an absolute document offset, since InsertSnippet subtracts the
    /// start offset from it, and macro Start/End are offsets converted with
    /// host.OffsetToLineColumn.
    /// </summary>
    protected abstract SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint);
    #endregion abstract members

    #region Constructors

    /// <summary>
    /// The virtual WindowShowMode is read here, during base construction, so an override must not
    /// depend on fields set in a derived constructor; the font is null if the option is not a Font.
    /// </summary>
    public SnippetControllerBase(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
      : base(container, host, environment, hostManager, layoutManager)
    {
      window = new SmartTagWindow();
      window.ShowMode = WindowShowMode;
      window.Font = Options.GetValue("Font") as Font;
      contextHelper = new SnippetContextHelper(this, NameConverter, host);
      // Paired with RegisterHostEvents(false) in Dispose; the same host highlighter must be used
      // for both.
      RegisterHostEvents(true);
    }

    #endregion

    #region Misc
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Dispose()
    {
      base.Dispose();
      // Clears the snippet markers and resets the shared completion mode before the window is
      // disposed and the highlighter handlers are detached.
      EndEditingMode();
      window.Dispose();
      RegisterHostEvents(false);
    }
    #endregion

    #region Properties
    public override IContextHelper ContextHelper
    {
      get
      {
        return contextHelper;
      }
    }

    protected override ILayoutWindow Window
    {
      get { return window; }
    }

    protected virtual bool IsEditingMode
    {
      get
      {
        // The mode is shared state on hostManager, so this reports editing mode whichever code set
        // it; EndEditingMode puts it back to Default.
        return hostManager.Mode == CompletionMode.SnippetEditing;
      }
    }

    protected bool ContainsMacroses
    {
      get
      {
        return snippetData != null && snippetData.Macros != null && snippetData.Macros.Count > 0;
      }
    }

    protected bool IsMultiMarkers
    {
      get
      {
        // Requires snippetData to be set; unlike ContainsMacroses it has no null check.
        return snippetData.B6kadtKeGm().Count > 1;
      }
    }

    protected HighlightTextMarkerBase CurrentMarker
    {
      get
      {
        return snippetData.GetCurrentMarker();
      }
    }

    protected HighlightTextMarkerBase EditedMarker
    {
      get
      {
        // Reads the navigator's CurrentMarker property, while CurrentMarker above calls
        // GetCurrentMarker; the setter cast throws for a non-null marker that is not a
        // NavigableSnippetMarker.
        if (snippetData != null)
          return snippetData.CurrentMarker;
        else
          return null;
      }
      set
      {
        if (snippetData != null)
          snippetData.CurrentMarker = (NavigableSnippetMarker)value;
      }
    }

    protected virtual WindowShowMode WindowShowMode
    {
      get 
      {
        return WindowShowMode.ShowTopToolWindow;
      }
    }

    private bool SnippetInserting
    {
      // Read from the parent event and written to the current one, so a value set while handling
      // an event is seen by events raised inside it; false when absent.
      get { return (bool)hostManager.EventsChain.GetParentEventProperty("SnippetInserting", false); }
      set { hostManager.EventsChain.SetCurrentEventProperty("SnippetInserting", value); }
    }

    Color SnippetMasterColor
    {
      get
      {
        // Looked up in the options on every access; a missing "SnippetField" entry throws a key
        // lookup exception.
        return ((SortedList<string, ColoredElement>)Devart.Shell.ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["SnippetField"].BackColor;
      }
    }

    Color SnippetDependentColor
    {
      get
      {
        return ((SortedList<string, ColoredElement>)Devart.Shell.ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["DependentSnippetMarker"].BackColor;
      }
    }
    #endregion

    public bool IsSnippetDataAvailable { get { return snippetData != null; } }

    protected bool IgnoreTextChanges
    {
      get { return (bool)hostManager.EventsChain.GetParentEventProperty("IgnoreTextChanges", false); }
      set { hostManager.EventsChain.SetCurrentEventProperty("IgnoreTextChanges", value); }
    }

    #region ControllerBase members

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
      // The leave line is written in finally so it is logged even when a handler throws.
      Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter SnippetControllerBase): process event {0}", eventArgs.EventId));

      try
      {
        switch (eventArgs.EventId)
        {
          case "Enter":
            return OnEnter(eventArgs);            
          case "TextChanged":
            // TextChanged events must carry TextChangedZalbeLiaArgs, or the cast throws.
            return OnTextChanged((TextChangedZalbeLiaArgs)eventArgs);
          case "Tab":
            return OnTabPressed(eventArgs);
          default:
            return base.ProcessEvent(eventArgs);
        }
      }
      finally
      {
        Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave SnippetControllerBase): process event {0}", eventArgs.EventId));
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
      // Returns 200 for Enter and 100 for TextChanged in editing mode and 0 otherwise for these
      // two ids; only other ids reach the base preview.
      switch (eventArgs.EventId)
      {
        case "Enter":
          if (IsEditingMode)
            return 200;
          break;

        case "TextChanged":
          ZalbeLiaEventArgs a = hostManager.EventsChain.GetParentEvent();
          // Text changes caused by the controller's own snippet insertion are not claimed, so they
          // do not shift marker spans.
          if (IsEditingMode && SnippetInserting == false) // ignore events raised by snippet insertion
            return 100;
          break;

        default:
          return base.InnerPreviewEvent(eventArgs);
      }

      return 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void StartEditingMode()
    {
      // Rebuilds markers from snippetData.Macros. The first macro with a given Id becomes a
      // visible navigable master, and later ones with the same Id become hidden dependents
      // attached to it. Example: ids a, b, a give masters for a and b and one dependent under a.
      ITextHighlighter highlighter = snippetData.GetTextHighlighter();
      highlighter.BeginUpdate();
      try 
      {
        highlighter.RemoveMarkers("DependentSnippetMarker");
        highlighter.RemoveMarkers("NavigableSnippetMarker");

        Dictionary<string, NavigableSnippetMarker> navigableMarkers = new Dictionary<string, NavigableSnippetMarker>();

        foreach (SnippetMacros macros in snippetData.Macros)
        {
          // Macro positions are absolute offsets and are converted to line/column points for the
          // span.
          TextSpan span = new TextSpan(host.OffsetToLineColumn(macros.Start), host.OffsetToLineColumn(macros.End));
          NavigableSnippetMarker targetMarker;
          if (navigableMarkers.TryGetValue(macros.Id, out targetMarker))
          {
            DependentSnippetMarker marker = new DependentSnippetMarker(macros, span, SnippetDependentColor) { Visible = false };
            targetMarker.AddOwner(marker);
            highlighter.AddMarker(marker);
          }
          else
          {
            targetMarker = new NavigableSnippetMarker(macros, span, SnippetMasterColor);
            navigableMarkers.Add(macros.Id, targetMarker);
            highlighter.AddMarker(targetMarker);
          }
        }
      }
      finally
      {
        highlighter.EndUpdate();
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void BeforeInsert()
    { }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void InsertSnippet(CodeSnippet snippet, Point startPoint, Point endPoint)
    {
      // The navigator must exist before the overload below runs, because that overload reads
      // snippetData.Snippet.
      CreateSnippetData(snippet, host.TextHighlighter);
      InsertSnippet(startPoint, endPoint);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void InsertSnippet(Point startPoint, Point endPoint)
    {
      HideWindow();
      // Requires snippetData set by CreateSnippetData; the window is hidden before the text
      // changes.
      SnippetGenerateResult result = GenerateSnippetResult(snippetData.Snippet, startPoint);

      // Set before ReplaceText so the TextChanged events it raises are not claimed by
      // InnerPreviewEvent; it lives on the current event, so it is not reset here.
      SnippetInserting = true;
      int startOffset = host.LineColumnToOffset(startPoint);

      BeforeInsert();
      // The cursor argument is relative to the inserted text: with startOffset 100 and
      // CursorOffset 104 it is 4.
      ReplaceText(startPoint, endPoint, result.Text, result.CursorOffset - startOffset, false);
      snippetData.Macros = result.Macroses;
      snippetData.Location = host.OffsetToLineColumn(result.CursorOffset);

      if (ContainsMacroses)
      {
        // The snippet span runs from startPoint to the point at startOffset plus the text length,
        // e.g. offsets 100 to 120 for a 20-character snippet.
        snippetData.Span = new TextSpan(startPoint, host.OffsetToLineColumn(startOffset + result.Text.Length));

        StartEditingMode();
      }
      else
      {
        // Without macros there is nothing to navigate, so no editing mode starts and the navigator
        // is dropped.
        snippetData = null;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void EndEditingMode()
    {
      hostManager.Mode = CompletionMode.Default;
      // Mode and snippetData are cleared before markers are removed, so OnMarkerRemoved returns
      // early for these removals and does not promote or unlink markers.
      snippetData = null;
      ITextHighlighter highlighter = host.TextHighlighter;
      highlighter.BeginUpdate();
      try
      {
        highlighter.RemoveMarkers("DependentSnippetMarker");
        highlighter.RemoveMarkers("NavigableSnippetMarker");
      }
      finally
      {
        highlighter.EndUpdate();
      }
    }

    void RegisterHostEvents(bool register)
    {
      if (register)
      {
        host.TextHighlighter.MarkerRemoved += new EventHandler<EventArgs<IHighlightTextMarker>>(OnMarkerRemoved);
        host.TextHighlighter.MarkerIncreased += new EventHandler<EventArgs<IHighlightTextMarker>>(OnMarkerIncreased);
      }
      else
      {
        host.TextHighlighter.MarkerRemoved -= new EventHandler<EventArgs<IHighlightTextMarker>>(OnMarkerRemoved);
        host.TextHighlighter.MarkerIncreased -= new EventHandler<EventArgs<IHighlightTextMarker>>(OnMarkerIncreased);
      }
    }

    void RemoveNavigableMarker(NavigableSnippetMarker marker)
    {
      // When a master with dependents is removed, its first dependent is promoted: a new master is
      // built from that dependent's macros and span, and the remaining dependents are attached to
      // it. Example: dependents d1, d2, d3 give a master at d1 owning d2 and d3.
      if (marker.Jlun2HquKm() != null && marker.Jlun2HquKm().Count() > 0)
      {
        DependentSnippetMarker firstDependentMarker = marker.Jlun2HquKm().First();
        NavigableSnippetMarker targetMarker = new NavigableSnippetMarker(firstDependentMarker.GetMacros(), firstDependentMarker.Span, SnippetMasterColor);
        foreach (DependentSnippetMarker m in marker.Jlun2HquKm().Skip(1))
          targetMarker.AddOwner(m);
        snippetData.GetTextHighlighter().BeginUpdate();
        // Set around the swap so the removal of the promoted dependent is not handled as a
        // dependent removal.
        ownerTextChanged = true;
        try
        {
          snippetData.GetTextHighlighter().Remove(firstDependentMarker);
          snippetData.GetTextHighlighter().AddMarker(targetMarker);
        }
        finally
        {
          ownerTextChanged = false;
          snippetData.GetTextHighlighter().EndUpdate();
        }
      }
      // Moves to the previous field without selecting text, even when the removed master had no
      // dependents.
      SelectNext(false, false);
    }

    void RemovedDependentMarker(DependentSnippetMarker marker)
    {
      // Skipped while SetTextToReferencesInternal rewrites reference spans, so replaced dependents
      // stay linked to their master.
      if (IgnoreTextChanges)
        return;

      NavigableSnippetMarker ownerMarker = marker.GetOwner();
      if (ownerMarker != null && ownerMarker.Jlun2HquKm() != null)
      {
        ownerMarker.RemoveOwner(marker);
      }
    }

    void OnMarkerRemoved(object sender, EventArgs<IHighlightTextMarker> e)
    {
      // Ignores removals during the marker swap, outside editing mode, or after the navigator was
      // cleared.
      if (ownerTextChanged || !IsEditingMode || snippetData == null)
        return;

      bool removeOwner = e.Value.Name == "NavigableSnippetMarker";
      bool removeDependent = e.Value.Name == "DependentSnippetMarker";
      if (removeOwner || removeDependent)
      {
        if (removeOwner)
        {
          NavigableSnippetMarker marker = (NavigableSnippetMarker)e.Value;
          RemoveNavigableMarker(marker);
        }
        else
        {
          if (removeDependent)
          {
            DependentSnippetMarker marker = (DependentSnippetMarker)e.Value;
            RemovedDependentMarker(marker);
          }
        }

        // Editing mode ends once the navigator reports no markers left.
        if (snippetData.B6kadtKeGm().Count == 0)
          EndEditingMode();
      }
    }

    void OnMarkerIncreased(object sender, EventArgs<IHighlightTextMarker> e)
    {
      if (snippetData != null)
      {
        // A growing navigable marker becomes current, so typing into a field makes it the one
        // later applied by Enter.
        NavigableSnippetMarker marker = e.Value as NavigableSnippetMarker;
        if (marker != null)
          snippetData.CurrentMarker = marker;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void SetTextToReferences()
    {
      if (snippetData == null || snippetData.CurrentMarker == null)
      {
        return;
      }
      NavigableSnippetMarker marker = snippetData.CurrentMarker;
      // Takes the current field's text as it now stands in the document, after the user's edits.
      string text = host.GetTextInRange(marker.Span.Start, marker.Span.End);
      SetTextToReferencesInternal(text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void SetTextToReferencesInternal(string text)
    {
      NavigableSnippetMarker marker = (NavigableSnippetMarker)EditedMarker;
      if (marker == null)
        return;
      IEnumerable<KeyValuePair<TextSpan, string>> changedSpans = null;

      // With no dependents only the master span is rewritten; otherwise every dependent span plus
      // the master's own span gets the same text.
      if (marker.Jlun2HquKm() == null || marker.Jlun2HquKm().Count() == 0)
      {
        changedSpans = new KeyValuePair<TextSpan, string>[]
        {
          new KeyValuePair<TextSpan, string>(marker.Span, text)
        };
      }
      else
        changedSpans =
          marker.Jlun2HquKm()
          .Select(s => new KeyValuePair<TextSpan, string>(s.Span, text))
          .Concat
          (
            new KeyValuePair<TextSpan, string>[]
            {
              new KeyValuePair<TextSpan, string>(EditedMarker.Span, text)
            }
          );

      // Stops the TextChanged events and dependent removals raised by MultiReplace from shifting
      // spans or unlinking markers; reset in finally even if the replace throws.
      IgnoreTextChanges = true;
      try
      {
        Point caretPos = marker.Span.End;
        // Only spans on the caret's line left of it move its column: each replacement there shifts X by new
        // length minus old width. Example: two fields on this line, each 3 wide, getting "abcde",
        // move the caret right by 2 + 2 = 4. Lines above the caret are not counted, so this
        // assumes each replacement stays on one line.
        caretPos.X += changedSpans.Where(f => f.Key.Top == caretPos.Y && f.Key.Right <= caretPos.X).Sum(f => f.Value.Length - f.Key.Size.Width);

        MultiReplace(changedSpans);

        // The caret is placed after the replacement, because MultiReplace can move it.
        host.CaretPosition = caretPos;
      }
      finally
      {
        IgnoreTextChanges = false;
      }
      // Clears the current field once its text has been copied out.
      EditedMarker = null;
    }
    #endregion
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void MultiReplace(IEnumerable<KeyValuePair<TextSpan, string>> spans)
    {
      // All replacements are made inside one compound action scoped by the using block.
      using (host.StartCompoundAction(ZalbeLiaSR.CodeSnippetController_CompoundActionName))
      {
        host.MultiReplace(spans);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void CreateSnippetData(CodeSnippet snippet, ITextHighlighter highlighter)
    {
      // Replaces any previous navigator without removing the markers the old one created.
      snippetData = new SnippetNavigator(snippet, highlighter);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void SetSnippetDataCursorPosition(Point position)
    {
      // Requires snippetData to be set.
      snippetData.Location = position;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected bool IsCaretOnItem()
    {
      if (snippetData != null)
      {
        Point caretPosition = host.CaretPosition;
        foreach(IHighlightTextMarker marker in snippetData.B6kadtKeGm())
        {
          // A Contains result of 0 means the caret lies inside the span.
          if (marker.Span.Contains(caretPosition) == 0)
            return true;
        }
      }
      return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool IsStandingAfter(int rightBorder, int bottomBorder, int r, int b)
    {
      // True when the point is on the border's last line at or right of its right edge. Example:
      // border right 10, bottom 3; point (12,3) gives true, (12,4) gives false.
      return bottomBorder == b && rightBorder <= r;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private TextSpan CorrectRange(TextSpan originalRange, TextSpan referenceRange, int offsetX, int offsetY)
    {
      offsetX = IsStandingAfter(referenceRange.Right, referenceRange.Bottom, originalRange.Right, originalRange.Bottom) ? offsetX : 0;
      return originalRange.Increase(offsetX, offsetY);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void SelectNext(bool forward, bool needSelect)
    {
      // The old current marker is captured first so its dependents can be hidden once the
      // navigator moves.
      NavigableSnippetMarker oldCurrent = snippetData.GetCurrentMarker();
      if (forward)
      {
        snippetData.SelectNext();
      }
      else
      {
        snippetData.SelectPrevious();
      }
      NavigableSnippetMarker current = snippetData.GetCurrentMarker();

      // Dependent visibility changes only when the current field really changed, inside one
      // highlighter update.
      if (!object.ReferenceEquals(oldCurrent, current))
      {
        snippetData.GetTextHighlighter().BeginUpdate();
        try
        {
          if (oldCurrent != null && oldCurrent.Jlun2HquKm() != null)
            foreach (DependentSnippetMarker m in oldCurrent.Jlun2HquKm())
              m.Visible = false;
          if (current != null && current.Jlun2HquKm() != null)
          {
            foreach (DependentSnippetMarker m in current.Jlun2HquKm())
              m.Visible = true;
          }
        }
        finally
        {
          snippetData.GetTextHighlighter().EndUpdate();
        }
      }

      // Text is selected only on request; RemoveNavigableMarker passes false.
      if (current != null && needSelect)
        host.Selection = current.Span.ToRect();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected bool ApplyChanges(ZalbeLiaEventArgs eventArgs)
    {
      if (!CanApply(eventArgs))
        return false;

      // Checked before SetTextToReferences, which moves the caret.
      bool caretInItem = IsCaretOnItem();

      SetTextToReferences();

      if (caretInItem)
      {
        // With the caret on a field, it goes to the snippet's cursor location and the event is
        // marked handled.
        host.CaretPosition = snippetData.Location;
        eventArgs.Handled = true;
      }
      // Once CanApply allows it, editing mode always ends; the result tells whether the caret was
      // on a field.
      EndEditingMode();

      return caretInItem;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ProceedMarkerChangeOnEditing(Point start, Point oldEnd, Point newEnd)
    {
      // An edit starting outside the snippet span, or at its end outside the current field, ends
      // editing mode.
      if (snippetData.Span.Contains(start) != 0 || 
          (snippetData.Span.End == start && snippetData.CurrentMarker != null && snippetData.CurrentMarker.Span.Contains(start) != 0))
      {
        EndEditingMode();
        return;
      }

      // Example: typing two characters at (5,2) gives oldEnd (5,2), newEnd (7,2), so offsetX 2 and
      // offsetY 0.
      int offsetX = newEnd.X - oldEnd.X;
      int offsetY = newEnd.Y - oldEnd.Y;
      TextSpan updatedRange = new TextSpan(start, oldEnd);

      snippetData.Span = CorrectRange(snippetData.Span, updatedRange, offsetX, offsetY);

      foreach (IHighlightTextMarker marker in snippetData.B6kadtKeGm())
      {
        // Only markers that contain the edit start grow by the offsets.
        if (marker.Span.Contains(start) == 0)
          marker.Span.Increase(offsetX, offsetY);
      }

      // A location inside the edited range collapses to the edit start; a positive result, a
      // location past the range, is shifted; other locations are left alone.
      int rangeContainResult = updatedRange.Contains(snippetData.Location);
      if (rangeContainResult == 0)
        snippetData.Location = start;
      else
      {
        if (rangeContainResult > 0)
          snippetData.Location = ShiftPoint(snippetData.Location, updatedRange, offsetX, offsetY);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Point ShiftPoint(Point point, TextSpan updatedRange, int offsetX, int offsetY)
    {
      // Uses the same rule as CorrectRange: the column moves only for a point on the edit's last
      // line at or right of its end.
      offsetX = IsStandingAfter(updatedRange.Right, updatedRange.Bottom, point.X, point.Y) ? offsetX : 0;
      point.Offset(offsetX, offsetY);
      return point;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual bool CanApply(ZalbeLiaEventArgs args)
    {
      // By default every Enter may apply the snippet.
      return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
    {
      // Outside editing mode a deletion hides the window and asks the host manager to update the
      // context at the caret; the event is never claimed.
      if (!IsEditingMode)
      {
        HideWindow();
        hostManager.StartUpdateContext(this, host.CaretPosition);
      }
      return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
    {
      // By default Tab is not handled here.
      return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool OnEnter(ZalbeLiaEventArgs a)
    {
      return ApplyChanges(a);
    }

    private bool OnTextChanged(TextChangedZalbeLiaArgs a)
    {
      // Changes made by the controller's own reference rewrite are skipped; the result is always
      // false.
      if (IgnoreTextChanges)
        return false;

      ProceedMarkerChangeOnEditing(a.StartPoint, a.OldEndPoint, a.NewEndPoint);

      return false;
    }
  }
}
