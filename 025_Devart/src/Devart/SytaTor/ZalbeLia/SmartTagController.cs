/*
 * Drives the smart-tag hint. Caret moves, typed characters, inserted items and context updates
 * lead to a code context from the host manager. Declarations are then resolved through the data
 * provider, and when an expansion applies, a small clickable window is shown at the caret. Tab
 * accepts the hint, and PerformAction replaces or inserts generated text for an asterisk, an
 * insert or update column list, routine parameters or a routine body. State shared between events
 * lives in currentContext, tagInfo and a few flags. When the provider reports changed data, an
 * accepted routine-body tag is expanded then; otherwise the context is refreshed asynchronously.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.ZalbeLia;
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using System.Reflection;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Complete;
using Devart.SytaTor.ZalbeLia.Configuration;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  public class SmartTagController : ControllerBase
  {
    /// <summary>
    /// Update delay that ReduceDelay switches to while the hint is visible, so caret moves refresh
    /// it quickly.
    /// </summary>
    private const int SmallDelay = 50;
    private SmartTagDataProvider provider;
    private SmartTagContextHelper helper;
    protected SmartTagTextGenerator textGenerator;
    private ClickableInfoWindow window;
    /// <summary>
    /// Pending hint, or null when there is nothing to offer; when the window hides it survives only
    /// if Accepted, which lets provider_Changed finish a deferred expansion.
    /// </summary>
    protected SmartTagInfo tagInfo;
    /// <summary>
    /// Set while this controller replaces host text, so the caret moves it causes get zero from
    /// InnerPreviewEvent instead of a context update.
    /// </summary>
    private bool suppressCaretChanged = false;
    /// <summary>
    /// True only for the single character event that follows an inserted item committed by typing;
    /// see OnCharTyped.
    /// </summary>
    private bool skipWhitespace = false;
    /// <summary>
    /// Caret point recorded after a swallowed whitespace; a context reported at exactly this point
    /// is skipped by OnContextUpdated until a context elsewhere resets it.
    /// </summary>
    private Point suppressContextPoint = PointExtensions.InvalidPoint;

    public SmartTagController(IIocContainer container, IZalbeLiaWindowHost host, 
      IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager) :
      base(container, host, environment, hostManager, layoutManager)
    {
      provider = new SmartTagDataProvider(container);
      helper = new SmartTagContextHelper(this, NameConverter);
      textGenerator = container.Resolve<SmartTagTextGenerator>(host, Formatter);
      window = new ClickableInfoWindow();
      window.ShowMode = WindowShowMode.Small;
      window.Font = Options.GetValue("Font") as Font;
      // Undone by SubscribeToEvents(false) in Dispose.
      SubscribeToEvents(true);
    }

    protected override ILayoutWindow Window
    {
      get { return window; }
    }

    public override ZalbeLiaFeature Feature
    {
      get { return ZalbeLiaFeature.SmartTags; }
    }

    public override IContextHelper ContextHelper
    {
      get { return helper; }
    }

    /// <summary>
    /// Zero opts out of an event in the current state: Tab and typed characters count only while
    /// the window is visible, and caret moves are ignored during own replacements or when the host
    /// is read-only.
    /// </summary>
    protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
    {
      switch (eventArgs.EventId)
      {
        case EventArgsNames.ItemInserted:
          return 500;
        case EventArgsNames.Tab:
          return window.Visible ? 500 : 0;
        case EventArgsNames.CaretPositionChanged:
          return !suppressCaretChanged && !host.ReadOnly ? 100 : 0;
        case EventArgsNames.ContextUpdated:
          return 500;
        case EventArgsNames.Undo:
        case EventArgsNames.Redo:
          return 500; //update in 500 because we may make 2 updates in a row
        case EventArgsNames.CharTyped:
        case EventArgsNames.Enter:
          return window.Visible ? 500 : 0; //update in 500 because we may make 2 updates in a row                          
        default:
          return base.InnerPreviewEvent(eventArgs);
      }
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
    {
      Tracer.WriteInfoLine(String.Format("ZalbeLia (Enter SmartTag): process event {0}", eventArgs.EventId));
      try
      {
        switch (eventArgs.EventId)
        {
          case EventArgsNames.ItemInserted:
            InsertItemEventArgs insertItemArgs = (InsertItemEventArgs)eventArgs;
            // Remembers whether the insert was committed by a typed character, so the whitespace
            // CharTyped that follows is swallowed.
            skipWhitespace = insertItemArgs.WithCharTyped;
            currentContext = insertItemArgs.Context;
            return OnContextUpdated(insertItemArgs.Item);
          case EventArgsNames.Tab:
            OnTagAccepted();
            // Tab is marked handled even when no tag is pending.
            eventArgs.Handled = true;
            return true;
          case EventArgsNames.ContextUpdated:
            currentContext = ((ContextUpdatedArgs)eventArgs).GetContext(ZalbeLiaFeature.SmartTags);
            OnContextUpdated(null);
            return true;
          case EventArgsNames.CharTyped:
          case EventArgsNames.Enter:
            return OnCharTyped((ZalbeLiaEventArgs<char>)eventArgs);
          case EventArgsNames.Undo:
          case EventArgsNames.Redo:
            // Undo and Redo only hide the hint and do not claim the event.
            HideWindow();
            return false;
          default:
            return base.ProcessEvent(eventArgs);
        }
      }
      finally
      {
        Tracer.WriteInfoLine(String.Format("ZalbeLia (Leave SmartTag): process event {0}", eventArgs.EventId));
      }
    }

    /// <summary>
    /// With the window visible, an asterisk hint is dropped on any caret move and other hints get a
    /// fast refresh; with it hidden, a refresh starts only when the host is active and '*' is just
    /// left of the caret, otherwise pending updates stop.
    /// </summary>
    protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
    {
      if (window.Visible)
      {
        if (tagInfo.TagType == CompletionType.Asterisk)
          HideWindow();
        else
        {
          ReduceDelay();
          hostManager.StartUpdateContext(this, host.CaretPosition);
        }
      }
      else if (host.IsActive && CheckAsterisk())
        hostManager.StartUpdateContext(this, host.CaretPosition);
      else
        hostManager.StopUpdateContext(this);
      return false;
    }

    protected override Rectangle GetDisplayRect()
    {
      Point point = host.CaretPosition;
      return new Rectangle(point.X, point.Y, 0, 0);
    }

    /// <summary>
    /// Offset and keepScrollPos are not used; base-class replacements go through ReplaceHostText so
    /// caret events stay suppressed.
    /// </summary>
    protected override void ReplaceText(Point start, Point end, string text, int offset, bool keepScrollPos)
    {
      ReplaceHostText(start, end, text);
    }

    /// <summary>
    /// Overridable hook; isUpdating comes from the provider's handling of the search result's
    /// incomplete info.
    /// </summary>
    protected virtual IRepositorySearchResult<IList<IDeclaration>> RetrieveDeclarations(ISmartTagContext syntaxContext,
      ICodeContext codeContext, out bool isUpdating)
    {
      return provider.GetList(environment, syntaxContext, codeContext, out isUpdating);
    }

    private void ReduceDelay()
    {
      // OnDelayChanged fires only on an actual change; window_VisibleChanged calls
      // CheckDelayOption when the window hides.
      if (updateContextDelay != SmallDelay)
      {
        updateContextDelay = SmallDelay;
        OnDelayChanged();
      }
    }

    private bool OnCharTyped(ZalbeLiaEventArgs<char> args)
    {
      // Any typed character hides the hint unless it is the character that committed an
      // inserted item; a whitespace one is swallowed. The flag covers that one character only.
      if (!skipWhitespace && Window.Visible)
        HideWindow();
      // The caret point is kept so the context update caused by this whitespace is skipped in
      // OnContextUpdated.
      if (skipWhitespace && Char.IsWhiteSpace(args.Data))
      {
        skipWhitespace = false;
        if (currentContext != null)
          suppressContextPoint = host.CaretPosition;
        return true;
      }
      skipWhitespace = false;
      return false;
    }

    /// <summary>
    /// item is the inserted completion item, or null when the context came from parsing; items that
    /// are not declarations, or a missing context, end here without a hint change.
    /// </summary>
    private bool OnContextUpdated(ICompletionItem item = null)
    {
      if ((item != null && !(item is IDeclaration)) || currentContext == null)
        return false;
      // Skips the context produced right after a swallowed whitespace and still reports it
      // handled.
      if (currentContext.Position == suppressContextPoint)
        return true;
      suppressContextPoint = PointExtensions.InvalidPoint;

      if (host.IsActive)
      {
        // Fills tagInfo; null means no hint applies, so the window is hidden below, as it is for
        // an inactive host.
        this.GetSmartTagInfo((IDeclaration)item);
        if (tagInfo != null)
        {         
          this.ShowWindow();
          return true;
        }
      }
      HideWindow();
      return false;
    }

    private void ShowWindow()
    {
      // An already visible window keeps its text and position.
      if (window.Visible)
        return;
      window.DisplayText = GetDisplayText(currentContext.CodeContext.GetSmartTagType());
      ShowWindow(GetDisplayRect(), PositionType.TextRelative);
    }

    /// <summary>
    /// Maps the tag type to its localized hint; unknown types give an empty string.
    /// </summary>
    protected virtual string GetDisplayText(int type)
    {
      switch (type)
      {
        case CompletionType.Asterisk:
          return ZalbeLiaSR.SmartTagWindow_lbText_ExpandAsterix;
        case CompletionType.Insert:
          return ZalbeLiaSR.SmartTagWindow_lbText_ExpandInsertStatement;
        case CompletionType.Update:
          return ZalbeLiaSR.SmartTagWindow_lbText_ExpandUpdateStatement;
        case CompletionType.RoutineBody:
          return ZalbeLiaSR.SmartTagWindow_lbText_ExpandRoutineBody;
        case CompletionType.RoutineParameters:
          return ZalbeLiaSR.SmartTagWindow_lbText_ExpandExecStatement;
        default:
          return String.Empty;
      }
    }

    /// <summary>
    /// Decides whether a single declaration is expanded rather than the found list: insert, update
    /// and parameter tags qualify only when the provider is not still loading, a routine body
    /// always does, and asterisk and other types never do.
    /// </summary>
    private bool ExpandAsSingleObject(int type, bool providerUploading)
    {
      switch (type)
      {
        case CompletionType.Insert:
        case CompletionType.RoutineParameters:
        case CompletionType.Update:
          return !providerUploading;
        case CompletionType.RoutineBody:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Example: with caret X = 10 on "SELECT t.*", index 9 holds '*' and the result is true; X = 0
    /// gives index -1 and false.
    /// </summary>
    private bool CheckAsterisk()
    {
      Point cp = host.CaretPosition;
      string line = host.GetLine(cp.Y);
      int index = cp.X - 1;
      return !String.IsNullOrEmpty(line) && (index >= 0 && index < line.Length) && (line[index] == '*');
    }

    /// <summary>
    /// Needs both contexts and a known tag type; an asterisk tag also needs the syntax context to
    /// allow asterisk, while other tag types need no such match.
    /// </summary>
    private bool SmartTagAllowed
    {
      get
      {
        if (currentContext == null)
          return false;
        ISmartTagContext syntaxContext = currentContext.SyntaxContext as ISmartTagContext;
        ICodeContext codeContext = currentContext.CodeContext;
        return syntaxContext != null && codeContext != null &&
          codeContext.GetSmartTagType() != CompletionType.Unknown &&
          (codeContext.GetSmartTagType() != CompletionType.Asterisk ||
            syntaxContext.AllowedType == codeContext.GetSmartTagType());
      }
    }

    private void GetSmartTagInfo(IDeclaration item)
    {
      // Cleared first, so every early exit leaves no hint.
      tagInfo = null;
      if (SmartTagAllowed)
      {
        ISmartTagContext syntaxContext = currentContext.SyntaxContext as ISmartTagContext;
        ICodeContext codeContext = currentContext.CodeContext;
        bool isUpdating;
        IRepositorySearchResult<IList<IDeclaration>> foundDeclarations = null;
        // Without an inserted item, declarations are searched from the context; with one, the item
        // is resolved through its reference and passed to the provider for an update.
        if (item == null)
          foundDeclarations = RetrieveDeclarations(syntaxContext, codeContext, out isUpdating);
        else
        {
          item = GetDeclaration(item);
          provider.UpdateDeclaration(this.environment, item, out isUpdating);
        }
        if ((foundDeclarations != null && foundDeclarations.Result != null && foundDeclarations.Result.Count > 0) ||
          item != null)
        {
          int type = codeContext.GetSmartTagType();
          // List path: the whole found list becomes the hint, but only when loading has finished
          // and a search was made; otherwise no hint is set.
          if (!ExpandAsSingleObject(type, isUpdating))
          {
            if (!isUpdating && foundDeclarations != null)
              this.tagInfo = new SmartTagInfo(type, foundDeclarations.Result)
              {
                IsIncomplete = foundDeclarations.IncompleteInfo != null && foundDeclarations.IncompleteInfo.IsIncomplete
              };
            return;
          }
          // Single-object path uses the inserted item, or the first found declaration when it is a
          // reference; any other first result becomes null and gives no hint.
          this.tagInfo = NeedExpandDeclaration(
          item == null ? foundDeclarations.Result[0] as IDeclarationReference : item, syntaxContext, type);
        }
      }
    }

    /// <summary>
    /// References are resolved before a tag is built per type; a non-null tag is anchored at the
    /// caret, where ExpandStatement inserts and ExpandRoutine ends its replacement.
    /// </summary>
    private SmartTagInfo NeedExpandDeclaration(IDeclaration incommingDeclaration, 
      ISmartTagContext syntaxContext, int tagType)
    {
      if (incommingDeclaration == null)
        return null;

      TextSpan statementSpan = new TextSpan(syntaxContext.Start, host.CaretPosition);
      IDeclaration declaration = GetDeclaration(incommingDeclaration);
      SmartTagInfo res;
      if (tagType == CompletionType.Insert || tagType == CompletionType.Update)
        res = NeedExpandStatement(tagType, declaration, DeclarationType.Column);
      else if (tagType == CompletionType.RoutineParameters)
        res = NeedExpandExec(tagType, declaration);
      else if (tagType == CompletionType.RoutineBody)
        res = NeedExpandRoutine(tagType, declaration);       
      else
        return null;

      if (res != null)
        res.Position = statementSpan.End;
      return res;
    }

    /// <summary>
    /// A reference is replaced by its target when one is resolved; otherwise the reference itself
    /// is kept.
    /// </summary>
    private IDeclaration GetDeclaration(IDeclaration declaration)
    {
      IDeclarationReference declarationReference = declaration as IDeclarationReference;
      if (declarationReference != null)
        return declarationReference.ReferencedDeclaration ?? declarationReference;
      return declaration;
    }

    /// <summary>
    /// Offers the declaration's members of the requested kinds (columns here); no members means no
    /// hint.
    /// </summary>
    private SmartTagInfo NeedExpandStatement(int tagType, IDeclaration compositeDeclaration, BitSet nestedMembers)
    {
      if (compositeDeclaration != null)
      {
        IList<IDeclaration> members = 
          compositeDeclaration.GetMembers(nestedMembers, null, null, null);
        if (members != null && members.Count > 0)
          return new SmartTagInfo(tagType, members);
      }
      return null;
    }

    /// <summary>
    /// Only routines whose typed parameters all have a name and data type info qualify; parameters
    /// that are not typed declarations are not checked.
    /// </summary>
    private SmartTagInfo NeedExpandExec(int tagType, IDeclaration declaration)
    {
      ICompositeDeclaration routine = declaration as ICompositeDeclaration;
      if (routine != null)
      {
        IList<IDeclaration> parameters = routine.GetParameters();
        if (parameters != null && parameters.Count > 0 && ValidateRoutineParams(parameters))
          return new SmartTagInfo(tagType, parameters);
      }
      return null;
    }

    private bool ValidateRoutineParams(IList<IDeclaration> declarationList)
    {
      foreach (IDeclaration parameter in declarationList)
      {
        ITypedDeclaration typedParameter = parameter as ITypedDeclaration;
        if (typedParameter != null)
        {
          if (String.IsNullOrEmpty(typedParameter.Name) || typedParameter.DataTypeInfo == null)
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// A body hint needs a source-text object type, a source text property whose status is not
    /// None, and no extended property set to true where that property is supported.
    /// </summary>
    private SmartTagInfo NeedExpandRoutine(int tagType, IDeclaration compositeDeclaration)
    {
      if (compositeDeclaration == null 
          || (compositeDeclaration.Type & DeclarationType.SourceTextObjects) == DeclarationType.None
          || compositeDeclaration.Properties.GetPropertyStatus(DeclarationPropertyNames.SourceText) == PropertyStatus.None
          || compositeDeclaration.Properties.IsPropertySupported(CommonPropertyNames.ExtendedProperty) && compositeDeclaration.Properties.GetProperty<bool>(CommonPropertyNames.ExtendedProperty))
        return null;
      return new SmartTagInfo(tagType, compositeDeclaration);
    }

    private TextSpan GetDeclarationSpan(IDeclaration declaration)
    {
      return declaration.GetProperty<TextSpan>(DeclarationPropertyNames.TextSpan);
    }

    /// <summary>
    /// Refreshes the routine and replaces the text from the statement start to the tag position
    /// with generated code. When the data is locked or lacks source text, it returns early and the
    /// accepted tagInfo stays, so provider_Changed can try again.
    /// </summary>
    private void ExpandRoutine()
    {
      if (tagInfo == null || tagInfo.Routine == null)
        return;
      IDeclaration proc = tagInfo.Routine;

      bool isValid;
      IDeclaration parsedDeclaration = UpdateDeclaration(proc, (d) => d == null || d.Properties == null || 
        !d.Properties.IsPropertySupported(DeclarationPropertyNames.SourceText), out isValid);
      if (!isValid)
        return;
      TextSpan statementSpan = currentContext.StatementSpan;

      if (statementSpan != null)
      {
        CompletionResult result = textGenerator.GenerateText(tagInfo.TagType,
          new List<IDeclaration> { parsedDeclaration }, currentContext);
        if (result != null)
        {
          ReplaceText(statementSpan.Start, tagInfo.Position, result);
          // Cleared only after a successful replacement.
          tagInfo = null;
        }
      }
    }

    /// <summary>
    /// Example: unlocked data that the check rejects gives isValid false and leaves ReadOnly alone;
    /// unlocked data that passes gives true.
    /// </summary>
    protected IDeclaration UpdateDeclaration(IDeclaration declaration, Func<IDeclaration, bool> additionalValidation, out bool isValid)
    {
      bool locked;
      IDeclaration parsedDeclaration = provider.UpdateDeclaration(environment, declaration, out locked);
      isValid = !locked;
      // When the extra check is given, isValid holds only if the data is not locked and passes it;
      // locked data still sets the read-only lock.
      if (additionalValidation != null && (isValid = isValid && !additionalValidation(parsedDeclaration)))
        return parsedDeclaration;
      if (locked)
        host.ReadOnly = true;
      return parsedDeclaration;
    }

    /// <summary>
    /// Replaces the syntax context's span with the generated text; tagInfo is cleared even if
    /// generation throws.
    /// </summary>
    private void ExpandAsterisk()
    {
      try
      {
        CompletionResult result = textGenerator.GenerateText(tagInfo.TagType, tagInfo.DeclarationList, currentContext);
        ReplaceHostText(currentContext.SyntaxContext.Start, currentContext.SyntaxContext.End, result.Text);
      }
      finally
      {
        tagInfo = null;
      }
    }

    /// <summary>
    /// Inserts generated text at the tag position without removing anything, formatted with a start
    /// rule matching the tag type: update statement for Update, procedure for routine parameters,
    /// the generic statement rule otherwise.
    /// </summary>
    private void ExpandStatement()
    {
      try
      {
        Point place = tagInfo.Position;
        CompletionResult result = 
          textGenerator.GenerateText(tagInfo.TagType, tagInfo.DeclarationList, currentContext);
        StartParseRule startRule = StartParseRule.ErNSql_stmt;
        if (tagInfo.TagType == CompletionType.Update)
          startRule = StartParseRule.ErUpdate_stmt;
        else if (tagInfo.TagType == CompletionType.RoutineParameters)
          startRule = StartParseRule.ErSp_procedure;
        CodeFormatterSettings settings = new CodeFormatterSettings(Container, startRule);
        settings.SyntaxCheckEnabled = false;
        settings.TrimMode = FormatTrimMode.SelectionOnly;
        // Passes the insertion point and its column index so the formatter lays out the text from
        // there.
        settings.SetStartPosition(place, ZalbeLiaExtensionUtils.CalcColumnIndex(host, place));
        ReplaceHostText(place, place, Formatter.FormatText(result.Text, null, settings));
      }
      finally
      {
        //query text was changed so always proccess other tags
        tagInfo = null;
      }
    }

    /// <summary>
    /// Marked accepted before acting, so if expansion waits on loading, the hide below does not
    /// discard the tag and provider_Changed can finish it.
    /// </summary>
    private void OnTagAccepted()
    {
      if (tagInfo != null)
      {
        tagInfo.Accepted = true;
        PerformAction(); 
      }
      HideWindow();
    }

    /// <summary>
    /// Overridable dispatch; every type other than routine body and asterisk goes to
    /// ExpandStatement.
    /// </summary>
    protected virtual void PerformAction()
    {
      if (tagInfo.TagType == CompletionType.RoutineBody)
        ExpandRoutine();
      else if (tagInfo.TagType == CompletionType.Asterisk)
        ExpandAsterisk();
      else
        ExpandStatement();
    }

    private void ReplaceHostText(Point start, Point end, string text)
    {
      // Reset in finally so a failing replacement does not leave caret events suppressed.
      suppressCaretChanged = true;
      try
      {
        host.ReplaceText(start, end, text);
      }
      finally
      {
        suppressCaretChanged = false;
      }
    }

    private void SubscribeToEvents(bool subscribe)
    {
      if (subscribe)
      {
        provider.Changed += new EventHandler<ProviderChangedEventArgs>(provider_Changed);
        window.VisibleChanged += new EventHandler(window_VisibleChanged);
      }
      else
      {
        provider.Changed -= new EventHandler<ProviderChangedEventArgs>(provider_Changed);
        window.VisibleChanged -= new EventHandler(window_VisibleChanged);
      }
    }

    /// <summary>
    /// Only routine-body tags may be expanded later from provider_Changed after being accepted.
    /// </summary>
    protected virtual bool DefferedTriggeringAllowed(int tagType)
    {
      return tagType == CompletionType.RoutineBody;
    }

    private async void provider_Changed(object sender, ProviderChangedEventArgs e)
    {
      // The read-only lock set while data was locked is lifted before anything else.
      host.ReadOnly = false;
      if (tagInfo != null && tagInfo.Accepted && DefferedTriggeringAllowed(tagInfo.TagType) && SmartTagAllowed)
        PerformAction();
      else
      {
        try
        {
          // On a parse failure currentContext keeps its previous value and the hint is not
          // rebuilt.
          UpdateContextResult updateResult = await hostManager.UpdateContextAsync(this, host.CaretPosition);
          this.currentContext = updateResult.Context;
          OnContextUpdated();
        }
        catch (UnableToParseException)
        {
        }
      }
    }

    private void window_VisibleChanged(object sender, EventArgs e)
    {
      // On hide, unaccepted tags are dropped and accepted ones stay for deferred expansion.
      if (!window.Visible)
      {
        CheckDelayOption();
        if (tagInfo != null && !tagInfo.Accepted)
          tagInfo = null;
      }
    }

    public override void Dispose()
    {
      base.Dispose();
      SubscribeToEvents(false);
      window.Dispose();
    }

    /// <summary>
    /// A pending hint holding either one routine for body expansion or a declaration list for
    /// columns or parameters, with its type, acceptance flag and anchor position.
    /// </summary>
    protected class SmartTagInfo
    {
      public SmartTagInfo(int tagType, IDeclaration routine)
      {
        TagType = tagType;
        Routine = routine;
      }

      public SmartTagInfo(int tagType, IList<IDeclaration> declarationList)
      {
        TagType = tagType;
        DeclarationList = declarationList;
      }

      public int TagType { get; private set; }

      public IDeclaration Routine { get; private set; }

      public IList<IDeclaration> DeclarationList { get; private set; }

      public bool Accepted { get; set; }

      public bool IsIncomplete { get; set; }

      public Point Position { get; set; }
    }
  }
}
