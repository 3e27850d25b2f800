// Stand-in for the properties of DevExpress.XtraBars.Docking2010.Views.Tabbed: what documents and document groups
// of a tabbed view allow, and how the groups show their tabs.
using System;
using DevExpress.Utils;
using DevExpress.XtraTab;

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
  public enum CloseTabOnMiddleClick
  {
    Default,
    OnMouseDown,
    OnMouseUp,
    Never
  }

  public interface IDocumentProperties : IBaseDocumentProperties
  {
    bool AllowDock { get; set; }

    bool AllowDockFill { get; set; }

    bool AllowPin { get; set; }

    int MaxTabWidth { get; set; }
  }

  public class DocumentProperties : BaseDocumentProperties, IDocumentProperties
  {
    public event EventHandler Changed;

    private int maxTabWidth;

    public DocumentProperties()
    {
      AllowDock = true;
      AllowDockFill = true;
    }

    public bool AllowDock { get; set; }

    public bool AllowDockFill { get; set; }

    public bool AllowPin { get; set; }

    public int MaxTabWidth
    {
      get { return maxTabWidth; }
      set
      {
        maxTabWidth = value;
        if (Changed != null)
          Changed(this, EventArgs.Empty);
      }
    }
  }

  public interface IDocumentGroupProperties
  {
    ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }

    TabButtonShowMode HeaderButtonsShowMode { get; set; }

    TabHeaderLocation HeaderLocation { get; set; }

    TabOrientation HeaderOrientation { get; set; }

    DefaultBoolean HeaderAutoFill { get; set; }

    CloseTabOnMiddleClick CloseTabOnMiddleClick { get; set; }

    bool MultiLine { get; set; }

    bool ShowTabHeader { get; set; }
  }

  /// <summary>The options of the document selector (the Ctrl+Tab window list).</summary>
  public class DocumentSelectorProperties
  {
    public DefaultBoolean AllowHtmlDraw { get; set; }

    public bool ShowPreview { get; set; } = true;
  }

  public class DocumentGroupProperties : IDocumentGroupProperties
  {
    public event EventHandler Changed;

    private ClosePageButtonShowMode closePageButtonShowMode;
    private TabButtonShowMode headerButtonsShowMode;
    private TabHeaderLocation headerLocation;
    private TabOrientation headerOrientation;
    private DefaultBoolean headerAutoFill;
    private CloseTabOnMiddleClick closeTabOnMiddleClick;
    private bool multiLine;
    private bool showTabHeader = true;

    public ClosePageButtonShowMode ClosePageButtonShowMode
    {
      get { return closePageButtonShowMode; }
      set { closePageButtonShowMode = value; OnChanged(); }
    }

    public TabButtonShowMode HeaderButtonsShowMode
    {
      get { return headerButtonsShowMode; }
      set { headerButtonsShowMode = value; OnChanged(); }
    }

    public TabHeaderLocation HeaderLocation
    {
      get { return headerLocation; }
      set { headerLocation = value; OnChanged(); }
    }

    public TabOrientation HeaderOrientation
    {
      get { return headerOrientation; }
      set { headerOrientation = value; OnChanged(); }
    }

    public DefaultBoolean HeaderAutoFill
    {
      get { return headerAutoFill; }
      set { headerAutoFill = value; OnChanged(); }
    }

    public CloseTabOnMiddleClick CloseTabOnMiddleClick
    {
      get { return closeTabOnMiddleClick; }
      set { closeTabOnMiddleClick = value; OnChanged(); }
    }

    public bool MultiLine
    {
      get { return multiLine; }
      set { multiLine = value; OnChanged(); }
    }

    public bool ShowTabHeader
    {
      get { return showTabHeader; }
      set { showTabHeader = value; OnChanged(); }
    }

    private void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }
  }

  /// <summary>The appearances of a tabbed view's page headers.</summary>
  public class PageAppearance
  {
    private readonly AppearanceObject header = new AppearanceObject();
    private readonly AppearanceObject headerActive = new AppearanceObject();
    private readonly AppearanceObject headerDisabled = new AppearanceObject();
    private readonly AppearanceObject headerHotTracked = new AppearanceObject();
    private readonly AppearanceObject headerSelected = new AppearanceObject();
    private readonly AppearanceObject pageClient = new AppearanceObject();

    public AppearanceObject Header
    {
      get { return header; }
    }

    public AppearanceObject HeaderActive
    {
      get { return headerActive; }
    }

    public AppearanceObject HeaderDisabled
    {
      get { return headerDisabled; }
    }

    public AppearanceObject HeaderHotTracked
    {
      get { return headerHotTracked; }
    }

    public AppearanceObject HeaderSelected
    {
      get { return headerSelected; }
    }

    public AppearanceObject PageClient
    {
      get { return pageClient; }
    }
  }
}
