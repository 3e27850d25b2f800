using System.Collections.ObjectModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace Devart.Windows.Forms.XtraBars.Navigation
{
  /// <summary>A frame of pages that shows one page at a time: the selected one.</summary>
  public class DNavigationFrame : Panel
  {
    private DNavigationPage selectedPage;

    public DNavigationFrame()
    {
      Pages = new PageCollection(this);
      Dock = DockStyle.Fill;
    }

    public PageCollection Pages { get; }

    /// <summary>Whether switching pages is animated; pages switch at once here.</summary>
    public DefaultBoolean AllowTransitionAnimation { get; set; }

    public DNavigationPage SelectedPage
    {
      get { return selectedPage; }
      set
      {
        selectedPage = value;
        foreach (DNavigationPage page in Pages)
          page.Visible = page == value;
      }
    }

    /// <summary>The frame's pages; a page added becomes a child of the frame, shown only while selected.</summary>
    public class PageCollection : Collection<DNavigationPage>
    {
      private readonly DNavigationFrame owner;

      public PageCollection(DNavigationFrame owner)
      {
        this.owner = owner;
      }

      public void AddRange(DNavigationPage[] pages)
      {
        foreach (DNavigationPage page in pages)
          Add(page);
      }

      protected override void InsertItem(int index, DNavigationPage item)
      {
        base.InsertItem(index, item);
        item.Visible = item == owner.selectedPage;
        owner.Controls.Add(item);
      }
    }
  }
}
