using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;
using DevExpress.XtraTab;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The builder's statement pages (built with 004, whose StatementControl and QueryPage they hold): one tab a statement
  /// opened (the root, a subquery), each with its diagram and clause editors; the open page gives the statement shown
  /// and the diagram view that 004's transmitters and handlers work on, and takes the clipboard keys.
  /// </summary>
  public partial class QueryBuilderControl : IClipboardUser
  {
    private XtraTabControl pages;

    internal StatementControl CurrentPage
    {
      get
      {
        QueryPage page = pages == null ? null : pages.SelectedTabPage as QueryPage;
        return page == null ? null : page.SelectStatementControl;
      }
    }

    /// <summary>The diagram of the open page.</summary>
    internal DiagramAdapter View
    {
      get { return CurrentPage == null ? null : CurrentPage.DiagramAdapter; }
    }

    internal DiagramAdapter DiagramAdapter
    {
      get { return View; }
    }

    public LinkStatementEditor GetStatementEditor()
    {
      return new LinkStatementEditor(this);
    }

    internal DiagramAdapter GetDiagramView()
    {
      return View;
    }

    /// <summary>Shows the statement's page, made where none is open for it yet (and makes it the current one where asked).</summary>
    internal void OpenQueryPage(StatementBase statement, bool activate)
    {
      QueryPage page = null;
      foreach (QueryPage open in pages.TabPages)
        if (open.SelectStatementControl.Statement == statement)
          page = open;
      if (page == null)
      {
        page = new QueryPage();
        page.SelectStatementControl = new StatementControl(this, statement, SelectClauseType.Unknown) { Dock = DockStyle.Fill };
        page.Text = page.SelectStatementControl.Title;
        pages.TabPages.Add(page);
      }
      if (activate)
      {
        pages.SelectedTabPage = page;
        currentStatement = statement;
        SynchronizePage(null);
      }
    }

    /// <summary>The open page follows its statement (its label, diagram and clause editors) after a change; a design with no connection has none yet.</summary>
    private void SynchronizePage(Devart.Ole.UndoManager.IOleUndoUnit action)
    {
      if (CurrentPage != null && CurrentPage.Statement != null)
        CurrentPage.Synchronize(this, new StatementChangedEventArgs(action));
    }

    internal void OpenSubQuery(StatementBase statement, bool activate)
    {
      OpenQueryPage(statement, activate);
    }

    /// <summary>The pages of an earlier root statement are closed and the root's page opened.</summary>
    partial void OnRootStatementSet()
    {
      if (pages == null)
      {
        pages = new XtraTabControl { Dock = DockStyle.Fill };
        pages.SelectedIndexChanged += (sender, e) => currentStatement = CurrentPage == null ? null : CurrentPage.Statement;
        Controls.Add(pages);
      }
      if (pages.TabPages.Count > 0 && ((QueryPage)pages.TabPages[0]).SelectStatementControl.Statement != RootStatement)
        while (pages.TabPages.Count > 0)
          pages.TabPages[0].Dispose();
      OpenQueryPage(RootStatement, true);
    }

    public bool CanCopy
    {
      get { return CurrentPage != null && CurrentPage.CanCopy; }
    }

    public bool CanCut
    {
      get { return CurrentPage != null && CurrentPage.CanCut; }
    }

    public bool CanPaste
    {
      get { return CurrentPage != null && CurrentPage.CanPaste; }
    }

    public void Copy()
    {
      CurrentPage.Copy();
    }

    public void Cut()
    {
      CurrentPage.Cut();
    }

    public void Paste()
    {
      CurrentPage.Paste();
    }
  }
}
