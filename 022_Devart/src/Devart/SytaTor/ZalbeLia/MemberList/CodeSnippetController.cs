/*
 * Expands snippets inline. As the user types, it looks up a snippet whose shortcut equals the
 * identifier just before the caret and shows a small insert-snippet window when one matches. On
 * Tab, or at once when ImmidiateCommitSnippet is on, it replaces that word with the generated
 * snippet. InnerPreviewEvent states how strongly it claims each event id, and ProcessEvent
 * dispatches the claimed ones. The base class supplies an editing mode after insertion, in which
 * Tab calls SelectNext and typed text is copied to references with SetTextToReferences.
 * AddResultToList stores its match in foundSnippet, which the Tab path then inserts.
 */
using System;
using System.Drawing;
using System.Linq;

using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.MemberList;
using Devart.Shell;
using Devart.Shell.LanguageService;
using TokenInfo = Devart.SytaTor.LanguageService.TokenInfo;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
  internal sealed class CodeSnippetController : SnippetControllerBase
  {
    #region Fields
    /// <summary>
    /// Resolved once from the container; GenerateSnippetResult delegates to it to produce the
    /// inserted text.
    /// </summary>
    readonly SnippetGenerator snippetGenerator;
    /// <summary>
    /// Records the host buffer version at the moment a lookup starts.
    /// </summary>
    int bufferVersion;
    CodeSnippet foundSnippet;
    #endregion Fields

    #region Constructors

    public CodeSnippetController(Shell.IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
      : base(container, windowHost, environment, hostManager, layoutManager)
    {
      (Window as Devart.SytaTor.ZalbeLia.UI.Snippets.SnippetWindow).Text = ZalbeLiaSR.SmartTagWindow_lbText_InsertSnippet;

      this.snippetGenerator = container.Resolve<SnippetGenerator>();
    }

    #endregion Constructors

    #region Properties

    protected override WindowShowMode WindowShowMode
    {
      get { return WindowShowMode.WithKeyboard; }
    }

    public override ZalbeLiaFeature Feature
    {
      get { return ZalbeLiaFeature.CodeSnippets; }
    }

    #endregion Properties

    #region Methods
    /// <summary>
    /// For Tab, only no modifier or Shift alone is accepted, so Ctrl+Tab or Alt+Tab are left alone.
    /// Shift reverses the field order in OnTabPressed.
    /// </summary>
    protected override bool CheckModifierKey(ZalbeLiaEventArgs args)
    {
      if (args.EventId == "Tab")
      {
        return System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift || System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.None;
      }
      return base.CheckModifierKey(args);
    }

    #region ZalbeLiaController override
    /// <summary>
    /// Zero declines an event. The highest value used here, 500, goes to Tab while the window is
    /// visible or a snippet is being edited, and to InsertSnippet when it carries
    /// InsertSnippetArgs. When the window is hidden and no editing is active, Tab is claimed with
    /// 100 only if ImmidiateCommitSnippet is set.
    /// </summary>
    protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
    {
      switch (args.EventId)
      {
        case "CharTyped":
          return host.IsActive ? 100 : 0;
        case "ItemInserted":
          return IsEditingMode ? 0 : 100;
        case "InsertSnippet":
          return args is InsertSnippetArgs ? 500 : 0; // the command itself carries no snippet
        case "ViewModelUpdated":
          return 100;
        case "Tab":
          return (Window.Visible || IsEditingMode) ? 500 : Options.ImmidiateCommitSnippet ? 100 : 0;
        case "ItemInserting":
          // Claims only CodeSnippet items, and only when no snippet is already being edited.
          return IsSnippetInserting((InsertingItemEventArgs)args) ? 300 : 0;
        case "Escape":
          return (Window.Visible || IsEditingMode) ? 100 : 0;
        case "CaretPositionChanged":
          return host.ReadOnly ? 0 : 100;
      }
      return base.InnerPreviewEvent(args);
    }

    /// <summary>
    /// The finally block writes the leave trace even when a handler throws.
    /// </summary>
    public override bool ProcessEvent(ZalbeLiaEventArgs args)
    {
      Devart.Shell.Common.Tracer.WriteInfoLine(String.Format("ZalbeLia (Enter CodeSnippetController): process event {0}", args.EventId));
      try
      {
        switch (args.EventId)
        {
          case "CharTyped":
            return CharTyped(args);
          case "ItemInserting":
            return ItemInserting((InsertingItemEventArgs)args);
          case "ItemInserted":
            StartUpdateViewModel(Point.Empty);
            return false;
          case "InsertSnippet":
            return InsertSnippet((InsertSnippetArgs)args);
          case "Escape":
            return Escape(args);
          case "ViewModelUpdated":
            // ViewModelUpdated does not read its argument, so null is passed.
            return ViewModelUpdated(null);
          default:
            return base.ProcessEvent(args);
        }
      }
      finally
      {
        Devart.Shell.Common.Tracer.WriteInfoLine(String.Format("ZalbeLia (Leave CodeSnippet): process event {0}", args.EventId));
      }
    }

    /// <summary>
    /// Outside editing mode any caret move hides the window first. After the base handling, a move
    /// that changed no text either copies the current text to references (editing mode) or starts a
    /// new lookup.
    /// </summary>
    protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
    {
      if (!IsEditingMode)
      {
        HideWindow();
      }
      base.OnCaretPositionChanged(args);

      // The caret moves of the copy's own replace (IgnoreTextChanges set by the event that runs it) copy nothing again.
      if (!args.TextModified && host.IsActive && !IgnoreTextChanges)
      {
        if (IsEditingMode)
        {
          SetTextToReferences();
        }
        else
        {
          StartUpdateViewModel(Point.Empty);
        }
      }

      return false;
    }

    /// <summary>
    /// The window is shown only when the lookup found a snippet; otherwise it stays hidden.
    /// </summary>
    bool ViewModelUpdated(ViewModelUpdatedArgs args)
    {
      if (AddResultToList())
      {
        ShowWindow();
      }

      return false;
    }

    bool CharTyped(ZalbeLiaEventArgs args)
    {
      if (!IsEditingMode)
      {
        HideWindow();
        StartUpdateViewModel(Point.Empty);
      }

      return false;
    }

    /// <summary>
    /// Replaces the range from args.Start to args.End with the chosen snippet and marks the event
    /// handled.
    /// </summary>
    bool ItemInserting(InsertingItemEventArgs args)
    {
      CreateSnippetData((CodeSnippet)args.Item, host.TextHighlighter);
      InsertSnippet(args.Start, args.End, true);

      args.Handled = true;
      return false;
    }

    /// <summary>
    /// A snippet still being edited has its text committed and its editing mode ended before the
    /// new insertion. Passing one point as start and end inserts without replacing any text.
    /// </summary>
    bool InsertSnippet(InsertSnippetArgs args)
    {
      if (IsEditingMode)
      {
        SetTextToReferences();
        EndEditingMode();
      }
      CodeSnippet snippet = ((CodeSnippet)args.CodeFragment);
      CreateSnippetData(snippet, host.TextHighlighter);
      InsertSnippet(args.Position, args.Position);

      args.Handled = true;
      return true;
    }

    /// <summary>
    /// Example: the caret sits right after "for"; the word "for" is looked up under the
    /// environment's FactoryId. A match is stored in foundSnippet, its data is prepared through the
    /// base class, and the method returns true. An inactive host or no word returns false.
    /// </summary>
    bool AddResultToList()
    {
      bool isSnippet = false;
      if (!host.IsActive)
      {
        return isSnippet;
      }

      string word = GetFilterWord();
      if (!String.IsNullOrEmpty(word))
      {
        ICodeFragment fragment = ServiceManager.GetService<ICodeSnippetService>().FindSnippet(environment.FactoryId, word)?.FirstOrDefault();
        if (fragment != null)
        {
          foundSnippet = (CodeSnippet)fragment;
          base.CreateSnippetData(foundSnippet, host.TextHighlighter);
          return true;
        }
      }

      return isSnippet;
    }

    /// <summary>
    /// With the window visible, Escape only closes it through OnEscape. Otherwise the text is
    /// committed to references and editing mode ends. The key is always marked handled.
    /// </summary>
    bool Escape(ZalbeLiaEventArgs args)
    {
      if (Window.Visible)
      {
        OnEscape(args);
      }
      else
      {
        SetTextToReferences();
        EndEditingMode();
      }

      args.Handled = true;
      return true;
    }
    #endregion ZalbeLiaController override

    /// <summary>
    /// Always passes true to the base, whatever the caller gives. A snippet with macros gets its
    /// first field selected right away.
    /// </summary>
    protected override void InsertSnippet(System.Drawing.Point startPoint, System.Drawing.Point endPoint, bool needReplaceText = true)
    {
      base.InsertSnippet(startPoint, endPoint, true);
      if (ContainsMacroses)
      {
        SelectNext(true, true);
      }
    }

    protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point position)
    {
      return snippetGenerator.Generate(snippet, position, host, environment);
    }

    protected override void StartEditingMode()
    {
      hostManager.Mode = ZalbeLia.CompletionMode.SnippetEditing;
      base.StartEditingMode();
    }

    protected override void StartUpdateViewModel(Point filterPoint)
    {
      this.bufferVersion = host.BufferVersion;
      base.StartUpdateViewModel(filterPoint);
    }

    /// <summary>
    /// Reruns the lookup at the current caret. On a match, CreateSnippetData runs again through the
    /// override, which also records the analytics event that the base call in AddResultToList does
    /// not. The shortcut token before the caret is then replaced.
    /// </summary>
    bool InsertSnippet()
    {
      bufferVersion = host.BufferVersion;
      bool res = AddResultToList();
      if (res)
      {
        CreateSnippetData(foundSnippet, host.TextHighlighter);
        ICodeToken token = GetPrevToken(host.CaretPosition);
        InsertSnippet(token.TextSpan.Start, token.TextSpan.End);
      }

      return res;
    }

    /// <summary>
    /// Outside editing mode, a failed lookup sets handled to false so Tab keeps its normal effect,
    /// and success hides all layout windows. In editing mode, Tab moves between fields only while
    /// the caret is on one; otherwise it is left unhandled.
    /// </summary>
    protected override bool OnTabPressed(ZalbeLiaEventArgs args)
    {
      bool handled = args.Handled = true;
      if (!IsEditingMode)
      {
        if (Window.Visible || Options.ImmidiateCommitSnippet)
        {
          handled = args.Handled = InsertSnippet();
          if (handled)
          {
            layoutManager.HideAllWindows();
          }
        }
      }
      else
      {
        SetTextToReferences();
        if (IsEditingMode && IsCaretOnItem())
        {
          SelectNext(System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Shift, IsMultiMarkers);
        }
        else
        {
          handled = args.Handled = false;
        }
      }
      return handled;
    }

    /// <summary>
    /// Every snippet prepared through this override sends an "InsertSnippet" analytics event with
    /// its title, shortcut and author before the base prepares the data.
    /// </summary>
    protected override void CreateSnippetData(CodeSnippet snippet, ITextHighlighter highlighter)
    {
      ServiceManager.Analytics.Track("InsertSnippet", new
      {
        Title = snippet.Title,
        Shortcut = snippet.Shortcut,
        Author = snippet.Author,
      });
      base.CreateSnippetData(snippet, highlighter);
    }

    /// <summary>
    /// Returns the previous token's text only when the token ends exactly at the caret and is
    /// neither a comment nor a string. The caret right after "prop" gives "prop"; the caret inside
    /// a string literal gives null.
    /// </summary>
    string GetFilterWord()
    {
      ICodeToken token = GetPrevToken(host.CaretPosition);
      if (token != null && token.TextSpan.End == host.CaretPosition && !Devart.SytaTor.LanguageService.TokenInfo.IsComment(token.Type) && !Devart.SytaTor.LanguageService.TokenInfo.IsString(token.Type))
      {
        return host.GetTextInRange(token.TextSpan.Start, token.TextSpan.End);
      }

      return null;
    }

    bool IsSnippetInserting(InsertingItemEventArgs args)
    {
      return args.Item is CodeSnippet && !IsEditingMode;
    }
  } 
    #endregion Methods
}
