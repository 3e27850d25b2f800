// Stand-in for DevExpress.XtraTab's TabPageChangedEventArgs: the page selected and the one before it (SelectedPageChanged).
using System;

namespace DevExpress.XtraTab
{
  public class TabPageChangedEventArgs : EventArgs
  {
    public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page)
    {
      PrevPage = prevPage;
      Page = page;
    }

    public XtraTabPage PrevPage { get; private set; }

    public XtraTabPage Page { get; private set; }
  }

  public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);
}
