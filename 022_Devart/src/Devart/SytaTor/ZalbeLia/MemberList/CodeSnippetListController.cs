/*
 * Shows a completion-style list of snippets at the caret on "ShowSnippetsList" and narrows it as
 * the user types or deletes. The span field is the filtered range: it starts empty at the caret,
 * its end follows the caret, and its text becomes the list filter. Accepting an item with the
 * mouse or with Tab hides the list and raises an InsertSnippet event with InsertSnippetArgs that
 * carry the snippet and the span, which CodeSnippetController claims. Moving the caret out of the
 * span, or scrolling the span out of view, hides the list.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.MemberList;

using System;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
  internal sealed class CodeSnippetListController : ObjectListController
  {
    #region fields
    /// <summary>
    /// Range typed since the list opened. Start stays at the caret where it opened, and End is
    /// moved by typing and deleting.
    /// </summary>
    TextSpan span;
    #endregion fields

    #region .ctor
    public CodeSnippetListController(Shell.IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
      : base(container, windowHost, environment, hostManager, layoutManager, WindowShowMode.WithMouse)
    { 
    }
    #endregion .ctor

    #region overrides
    public override ZalbeLiaFeature Feature
    {
      get { return ZalbeLiaFeature.CodeSnippetList; }
    }

    CompletionListWindow ListWindow
    {
      get { return Window as CompletionListWindow; }
    }

    /// <summary>
    /// Typed characters and Tab are claimed only while the list is visible; ShowSnippetsList is
    /// always claimed.
    /// </summary>
    protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
    {
      switch (args.EventId)
      {
        case "CharTyped":
          return Window.Visible ? 300 : 0;
        case "Tab":
          return Window.Visible ? 100 : 0;
        case "ShowSnippetsList":
          return 500;
      }
      return base.InnerPreviewEvent(args);
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs args)
    {
      Devart.Shell.Common.Tracer.WriteInfoLine(String.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", args.EventId));
      try
      {
        switch (args.EventId)
        {
          case "CharTyped":
            return CharTyped();
          case "Tab":
            return TabPressed(args);
          case "ShowSnippetsList":
            return ShowSnippetsList(args);
          default:
            return base.ProcessEvent(args);
        }
      }
      finally
      {
        Devart.Shell.Common.Tracer.WriteInfoLine(String.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", args.EventId));
      }
    }

    /// <summary>
    /// Queries the list of the code snippets and shows them in the completion window.
    /// </summary>
    void ChangeList()
    {
      string filter = host.GetTextInRange(span.Start, span.End, -1);
      // The view model limits the list to this feature and the environment's provider id, and uses
      // the span text as filter.
      MemberListViewModel viewModel = new MemberListViewModel()
      {
        ActiveScope = environment.ActiveScope,
        IncompleteInfo = DeclarationRepository.IncompletesStorage.Empty,
        ContextInfo = new MemberListContextModel() { Environment = environment },
        Feature = Feature,
        Filter = filter,
        FilterSpan = new TextSpan(span.Start, span.End),
        ProviderId = environment.FactoryId
      };

      ListWindow.UpdataView(viewModel, CompletionMode.Default);
    }

    void ShowSnippetsList(Point position)
    {
      layoutManager.ShowWindow((ILayoutWindow)ListWindow, position, PositionType.TextRelative);
    }

    protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
    {
      HideWindow();
      CodeSnippetWrapper wrapper = (CodeSnippetWrapper)e.Data;
      // The cast relies on the list holding CodeSnippetWrapper items, which
      // CodeSnippetListProvider builds for every feature except MemberList.
      hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", wrapper.Snippet, span));
    }

    bool CharTyped()
    {
      // Extends the range to the new caret so the next query filters on everything typed since
      // opening.
      span.End = host.CaretPosition;
      ChangeList();
      return true;
    }

    bool TabPressed(ZalbeLiaEventArgs args)
    {
      // With no selection, the list still closes and Tab is consumed, but nothing is inserted.
      var snippetWrapper = (CodeSnippetWrapper)ListWindow.SelectedItem;
      HideWindow();
      if (snippetWrapper != null)
      {
        hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", snippetWrapper.Snippet, span));
      }
      args.Handled = true;
      return true;
    }

    protected override bool OnDeleteSymbols(ZalbeLiaEventArgs args)
    {
      if (Window.Visible)
      {
        // While the caret stays inside the span under Exclusive containment, the end moves back to
        // the caret and the list is queried again. Otherwise the list closes.
        if (span.Contains(host.CaretPosition) == ContainmentStatus.Exclusive)
        {
          span.End = host.CaretPosition;
          ChangeList();
        }
        else
        {
          HideWindow();
        }
      }

      return base.OnDeleteSymbols(args);
    }

    protected override bool OnScrollHost(ZalbeLiaEventArgs args)
    {
      if (Window.Visible)
      {
        // The list is placed again at the span start while the span's top-left corner is still
        // visible.
        if (host.IsTextVisible(span.Left, span.Top))
        {
          ShowSnippetsList(span.Start);
        }
        else
        {
          HideWindow();
        }
      }

      return false;
    }

    protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
    {
      if (Window.Visible && span.Contains(args.CaretPosition) != ContainmentStatus.Exclusive)
      {
        HideWindow();
      }
      return base.OnCaretPositionChanged(args);
    }

    bool ShowSnippetsList(ZalbeLiaEventArgs args)
    {
      Point position = host.CaretPosition;
      // Opens with an empty range at the caret, so the first filter is the empty text.
      span = new TextSpan(position, position);
      ChangeList();
      ShowSnippetsList(host.CaretPosition);

      args.Handled = true;
      return true;
    }
    #endregion overrides
  }
}
