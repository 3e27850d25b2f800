/*
 * Drives the code snippet popup in the editor. ShowSnippetsList opens it at the caret and records
 * a text span starting there. Typed characters and deletions stretch the span's end to the caret
 * and refilter the list by the text inside it. Moving the caret outside the span, or scrolling the
 * span out of view, hides the window. Choosing an item with Tab or by accepting a completion
 * raises an InsertSnippet event carrying the snippet and the span. The helper builds the list from
 * the snippet service, and the comparer orders snippet nodes by display text and then by file
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;

using Wintellect.PowerCollections;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.SytaTor.ZalbeLia
{
  internal sealed class CodeSnippetListController : ObjectListController
  {
    private readonly CodeSnippetListControllerHelper _helper;
    /// <summary>
    /// Set by OnShowPopup to an empty span at the caret. Every filter update reads the text between
    /// its Start and End.
    /// </summary>
    private TextSpan snippetRange;

    public CodeSnippetListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager) : base(container, host, environment, hostManager, layoutManager, WindowShowMode.ByMouse)
    {
      _helper = new CodeSnippetListControllerHelper();
    }

    public override ZalbeLiaFeature Feature
    {
      get
      {
        return ZalbeLiaFeature.CodeSnippets;
      }
    }

    private SnippetsWindow ListWindow
    {
      get { return Window as SnippetsWindow; }
    }

    /// <summary>
    /// CharTyped and Tab return 0 while the window is hidden and a non-zero value only while it is
    /// visible. ShowSnippetsList always gets a non-zero value.
    /// </summary>
    protected override int InnerPreviewEvent(ZalbeLiaEventArgs e)
    {
      switch (e.EventId)
      {
        case "CharTyped":
          if (!this.Window.Visible)
            return 0;
          return 300;
        case "Tab":
          if (!this.Window.Visible)
            return 0;
          else
            return 100;
        case "ShowSnippetsList":
          return 500;
      }

      return base.InnerPreviewEvent(e);
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs e)
    {
      Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", e.EventId));
      try
      {
        switch (e.EventId)
        {
          case "CharTyped":
            return OnCharTyped(e);
          case "Tab":
            return OnTabMessage(e);
          case "ShowSnippetsList":
            return OnShowPopup(e);
          default:
            return base.ProcessEvent(e);
        }
      }
      finally
      {
        Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", e.EventId));
      }
    }

    private void UpdateCodeSnippetList()
    {
      // The text typed since the popup opened becomes the filter, passed to the window together
      // with the freshly built, sorted list.
      string data = host.GetTextInRange(snippetRange.Start, snippetRange.End);

      IList returnValue = _helper.GenerateList(environment.FactoryId);
      this.ListWindow.UpdateImmediately(returnValue, data, false, ListViewKind.FlatView);
    }

    private void ShowSnippetsList(Point position)
    {
      base.layoutManager.ShowWindow(this.ListWindow, position, PositionType.TextRelative);
    }

    protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
    {
      // Hides the window before raising InsertSnippet. The cast requires the accepted item to be a
      // CodeSnippetProxy, as GenerateList produces.
      HideWindow();
      CodeSnippetProxy codeSnippet = (CodeSnippetProxy) e.Data;
      hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", codeSnippet.Snippet, snippetRange));
    }

    private bool OnCharTyped(ZalbeLiaEventArgs args)
    {
      snippetRange.End = host.CaretPosition;
      UpdateCodeSnippetList();
      return true;
    }

    private bool OnTabMessage(ZalbeLiaEventArgs args)
    {
      // The selection is read before HideWindow. With nothing selected, Tab only closes the popup,
      // and the event is marked handled either way.
      CodeSnippetProxy item = (CodeSnippetProxy) ListWindow.SelectedItem;
      HideWindow();

      if (item != null)
      {
        hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", item.Snippet, snippetRange));
      }

      args.Handled = true;
      return true;
    }

    protected override bool OnDeleteSymbols(ZalbeLiaEventArgs args)
    {
      if (this.Window.Visible)
      {
        // A Contains result of 0 means the caret is still inside the span. In that case the span
        // shrinks to the caret and the list is refiltered.
        bool isSnippetRangeIntact = snippetRange.Contains(host.CaretPosition) == 0;

        if (isSnippetRangeIntact)
        {
          snippetRange.End = host.CaretPosition;
          UpdateCodeSnippetList();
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
      if (this.Window.Visible)
      {
        bool isSnippetShowed = host.IsTextVisible(snippetRange.Left, snippetRange.Top);
        if (isSnippetShowed)
        {
          ShowSnippetsList(snippetRange.Start);
        }
        else
        {
          HideWindow();
        }
      }
      // Returns false both when it repositions the window and when it hides it.
      return false;
    }

    protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
    {
      if (this.Window.Visible)
      {
        // Any non-zero Contains result means the caret has left the span.
        if (snippetRange.Contains(args.CaretPosition) != 0)
        {
          HideWindow();
        }
      }
      return base.OnCaretPositionChanged(args);
    }

    private bool OnShowPopup(ZalbeLiaEventArgs args)
    {
      Point p = host.CaretPosition;
      // The span must be set before UpdateCodeSnippetList reads text from it, and the list is
      // filled before the window is shown.
      snippetRange = new TextSpan(p, p);
      UpdateCodeSnippetList();
      ShowSnippetsList(host.CaretPosition);
      args.Handled = true;
      return true;
    }
  }

  internal class CodeSnippetListControllerHelper
  {
    public IList GenerateList(Guid factoryId)
    {
      ICodeSnippetService snippetSvc = ServiceManager.GetService<ICodeSnippetService>();
      IList<ICodeFragment> snippets = snippetSvc.GetSnippets(factoryId);
      List<CodeSnippetProxy> returnValue = new List<CodeSnippetProxy>();
      foreach (ICodeFragment snippet in snippets)
      {
        // Every fragment from the service is cast to CodeSnippet, so any other ICodeFragment
        // implementation throws InvalidCastException here.
        returnValue.Add(new CodeSnippetProxy((CodeSnippet) snippet));
      }

      // Sorts by Text, which is the shortcut, ignoring case. Because the sort is stable, entries
      // with equal shortcuts keep the service's order.
      Algorithms.StableSortInPlace<CodeSnippetProxy>(returnValue, delegate(CodeSnippetProxy listBoxItem1, CodeSnippetProxy listBoxItem2) { return string.Compare(listBoxItem1.Text, listBoxItem2.Text, true); });
      return returnValue;
    }
  }

  internal class CodeSnippetComparer : IComparer<INode>, IComparer
  {
    public int Compare(INode x, INode y)
    {
      string s1 = null;
      string s2 = null;
      if (x != null)
      {
        s1 = x.DisplayText;
      }

      if (y != null)
      {
        s2 = y.DisplayText;
      }

      // Texts are compared only when both are non-null. Otherwise the result stays 0 and the file
      // path comparison below decides.
      int returnValue = 0;
      if (s1 != null && s2 != null)
      {
        returnValue = string.Compare(s1, s2, true);
      }

      if (returnValue == 0)
      {
        CodeSnippet snippetX = x.NodeObject as CodeSnippet;
        CodeSnippet snippetY = y.NodeObject as CodeSnippet;

        if (snippetX != null && snippetY != null)
        {
          // When display texts are equal, a case-insensitive file path comparison gives distinct
          // snippets with the same name a fixed order.
          returnValue = string.Compare(snippetX.FilePath, snippetY.FilePath, true);
        }
      }

      return returnValue;
    }

    public int Compare(object x, object y)
    {
      return this.Compare(x as INode, y as INode);
    }
  }
}
