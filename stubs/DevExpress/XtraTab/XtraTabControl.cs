// Stand-in for DevExpress.XtraTab's tab control and its page: a Windows Forms TabControl whose
// SelectedPageChanging (raised before a page is selected, cancellable) and SelectedTabPage the
// studio's editors use.
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
  public class XtraTabPage : TabPage
  {
    private readonly PageAppearance appearance = new PageAppearance();

    public XtraTabPage()
    {
      appearance.PageClient.Changed += delegate { appearance.PageClient.ApplyTo(this); };
    }

    /// <summary>The page's own look, over the tab control's AppearancePage.</summary>
    public PageAppearance Appearance
    {
      get { return appearance; }
    }

    /// <summary>The hint of the page's tab.</summary>
    public string Tooltip
    {
      get { return ToolTipText; }
      set { ToolTipText = value; }
    }
  }

  public class PageAppearance
  {
    public AppearanceObject PageClient { get; } = new AppearanceObject();
  }

  public class TabPageChangingEventArgs : TabPageCancelEventArgs
  {
    public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(page)
    {
      PrevPage = prevPage;
    }

    public XtraTabPage PrevPage { get; private set; }
  }

  public class TabPageCancelEventArgs : System.ComponentModel.CancelEventArgs
  {
    public TabPageCancelEventArgs(XtraTabPage page)
    {
      Page = page;
    }

    public XtraTabPage Page { get; private set; }
  }

  public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

  public class XtraTabControl : TabControl, System.ComponentModel.ISupportInitialize
  {
    /// <summary>The designer's initialization: the layout waits until EndInit.</summary>
    public void BeginInit()
    {
      SuspendLayout();
    }

    public void EndInit()
    {
      ResumeLayout();
    }

    /// <summary>Pages added or taken off between BeginUpdate and EndUpdate are laid out once, at EndUpdate.</summary>
    public void BeginUpdate()
    {
      SuspendLayout();
    }

    public void EndUpdate()
    {
      ResumeLayout(true);
    }

    /// <summary>The name of the tabs' paint style; the stand-in draws the Windows Forms tabs whatever it names.</summary>
    public string PaintStyleName { get; set; }

    private readonly PageAppearance appearancePage = new PageAppearance();

    public XtraTabControl()
    {
      appearancePage.PageClient.Changed += delegate { ApplyPageAppearance(); };
      ShowToolTips = true;
    }

    /// <summary>The border around the pages (the Windows Forms tab control draws its own).</summary>
    public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

    /// <summary>The look of the pages: the page client's colours go to every page.</summary>
    public PageAppearance AppearancePage
    {
      get { return appearancePage; }
    }

    /// <summary>Whether the tabs wrap onto several rows (Default: one row).</summary>
    public DefaultBoolean MultiLine
    {
      get { return Multiline ? DefaultBoolean.True : DefaultBoolean.False; }
      set { Multiline = value == DefaultBoolean.True; }
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      ApplyPageAppearance();
    }

    private void ApplyPageAppearance()
    {
      foreach (TabPage page in TabPages)
      {
        appearancePage.PageClient.ApplyTo(page);
        XtraTabPage xtraPage = page as XtraTabPage;
        if (xtraPage != null)
          xtraPage.Appearance.PageClient.ApplyTo(page);
      }
    }

    public event TabPageChangingEventHandler SelectedPageChanging;

    /// <summary>Raised after another page was selected.</summary>
    public event TabPageChangedEventHandler SelectedPageChanged;

    private XtraTabPage lastPage;

    protected override void OnSelectedIndexChanged(System.EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      XtraTabPage prevPage = lastPage;
      lastPage = SelectedTabPage;
      TabPageChangedEventHandler handler = SelectedPageChanged;
      if (handler != null)
        handler(this, new TabPageChangedEventArgs(prevPage, lastPage));
    }

    public XtraTabPage SelectedTabPage
    {
      get { return SelectedTab as XtraTabPage; }
      set { SelectedTab = value; }
    }

    public int SelectedTabPageIndex
    {
      get { return SelectedIndex; }
      set { SelectedIndex = value; }
    }

    public object Images
    {
      get { return ImageList; }
      set { ImageList = value as ImageList; }
    }

    public DefaultBoolean ShowTabHeader { get; set; }

    protected override void OnSelecting(TabControlCancelEventArgs e)
    {
      base.OnSelecting(e);
      TabPageChangingEventHandler handler = SelectedPageChanging;
      if (handler == null || e.Cancel || !(e.TabPage is XtraTabPage))
        return;
      TabPageChangingEventArgs args = new TabPageChangingEventArgs(SelectedTabPage, (XtraTabPage)e.TabPage);
      handler(this, args);
      e.Cancel = args.Cancel;
    }
  }
}
