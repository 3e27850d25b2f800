// Stand-in for the DevExpress.XtraBars.Docking2010.Views BaseDocument: one document of a document manager view, with
// its control (an MDI child form, a user control or a dock panel), caption, image and state, and the collection of
// documents of a view.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Base;

namespace DevExpress.XtraBars.Docking2010.Views
{
  public interface IBaseDocumentProperties
  {
    bool AllowClose { get; set; }

    bool AllowFloat { get; set; }

    bool AllowActivate { get; set; }

    bool UseFormIconAsDocumentImage { get; set; }
  }

  public class BaseDocumentProperties : IBaseDocumentProperties
  {
    public BaseDocumentProperties()
    {
      AllowClose = true;
      AllowFloat = true;
      AllowActivate = true;
    }

    public bool AllowClose { get; set; }

    public bool AllowFloat { get; set; }

    public bool AllowActivate { get; set; }

    public bool UseFormIconAsDocumentImage { get; set; }
  }

  /// <summary>The properties of one document, falling back to the view's.</summary>
  public class DocumentPropertiesAccessor
  {
    private readonly BaseDocument document;

    internal DocumentPropertiesAccessor(BaseDocument document)
    {
      this.document = document;
    }

    private IBaseDocumentProperties Source
    {
      get { return document.OwnProperties ?? (document.View == null ? null : document.View.BaseDocumentProperties); }
    }

    public bool CanClose
    {
      get { return Source == null || Source.AllowClose; }
    }

    public bool CanFloat
    {
      get { return Source == null || Source.AllowFloat; }
    }

    public bool CanActivate
    {
      get { return Source == null || Source.AllowActivate; }
    }

    public bool UseFormIconAsDocumentImage
    {
      get { return Source != null && Source.UseFormIconAsDocumentImage; }
    }
  }

  public class DocumentImageOptions
  {
    private readonly BaseDocument document;
    private Image image;
    private int imageIndex = -1;
    private object images;

    internal DocumentImageOptions(BaseDocument document)
    {
      this.document = document;
    }

    public Image Image
    {
      get { return image; }
      set
      {
        image = value;
        document.OnAppearanceChanged();
      }
    }

    public int ImageIndex
    {
      get { return imageIndex; }
      set
      {
        imageIndex = value;
        document.OnAppearanceChanged();
      }
    }

    public object Images
    {
      get { return images; }
      set { images = value; }
    }
  }

  public class BaseDocument : BaseComponent
  {
    private readonly DocumentImageOptions imageOptions;
    private readonly DocumentPropertiesAccessor properties;
    private string caption = string.Empty;
    private string header;
    private Control control;
    private DocumentContainer container;
    private Form floatForm;
    private BaseView view;
    private Size floatSize = new Size(400, 300);
    private Point? floatLocation;

    public event DocumentEventHandler ParentChanged;

    public event EventHandler CaptionChanged;

    public BaseDocument()
    {
      imageOptions = new DocumentImageOptions(this);
      properties = new DocumentPropertiesAccessor(this);
    }

    public BaseDocument(IContainer container)
      : base(container)
    {
      imageOptions = new DocumentImageOptions(this);
      properties = new DocumentPropertiesAccessor(this);
    }

    public BaseDocument(IBaseDocumentProperties properties)
      : this()
    {
      OwnProperties = properties;
    }

    internal IBaseDocumentProperties OwnProperties { get; set; }

    public DocumentPropertiesAccessor Properties
    {
      get { return properties; }
    }

    public BaseView View
    {
      get { return view; }
    }

    public DocumentManager Manager
    {
      get { return view == null ? null : view.Manager; }
    }

    public Control Control
    {
      get { return control; }
    }

    public string ControlName { get; set; }

    public string ControlTypeName { get; set; }

    public string Caption
    {
      get { return caption; }
      set
      {
        caption = value ?? string.Empty;
        if (floatForm != null)
          floatForm.Text = caption;
        if (CaptionChanged != null)
          CaptionChanged(this, EventArgs.Empty);
        OnAppearanceChanged();
      }
    }

    public string Header
    {
      get { return string.IsNullOrEmpty(header) ? caption : header; }
      set
      {
        header = value;
        OnAppearanceChanged();
      }
    }

    public string Tooltip { get; set; }

    public object Tag { get; set; }

    public DocumentImageOptions ImageOptions
    {
      get { return imageOptions; }
    }

    public Image Image
    {
      get { return imageOptions.Image; }
      set { imageOptions.Image = value; }
    }

    public int ImageIndex
    {
      get { return imageOptions.ImageIndex; }
      set { imageOptions.ImageIndex = value; }
    }

    /// <summary>The rich tooltip of the document's tab.</summary>
    public DevExpress.Utils.SuperToolTip SuperTip { get; set; }

    /// <summary>The size the document's float form gets.</summary>
    public Size FloatSize
    {
      get { return floatForm != null ? floatForm.ClientSize : floatSize; }
      set
      {
        floatSize = value;
        if (floatForm != null)
          floatForm.ClientSize = value;
      }
    }

    public Point? FloatLocation
    {
      get { return floatForm != null ? floatForm.Location : floatLocation; }
      set
      {
        floatLocation = value;
        if (floatForm != null && value.HasValue)
          floatForm.Location = value.Value;
      }
    }

    /// <summary>The form the document floats in, while it floats.</summary>
    public Form Form
    {
      get
      {
        if (floatForm == null && IsDockPanel)
          return GetDockPanel().EnsureFloatForm();
        return floatForm;
      }
    }

    public bool IsFloating
    {
      get { return floatForm != null; }
    }

    public bool IsActive
    {
      get { return view != null && (view.ActiveDocument == this || view.ActiveFloatDocument == this); }
    }

    public virtual bool IsVisible
    {
      get { return view != null && control != null && !control.IsDisposed; }
    }

    public bool IsDockPanel
    {
      get { return control is DevExpress.XtraBars.Docking.DockPanel; }
    }

    public bool IsDeferredControlLoad { get; set; }

    internal DocumentContainer Container
    {
      get { return container; }
    }

    /// <summary>The dock panel shown as this document, if it is one.</summary>
    public DevExpress.XtraBars.Docking.DockPanel GetDockPanel()
    {
      return control as DevExpress.XtraBars.Docking.DockPanel;
    }

    protected string GetName()
    {
      if (!string.IsNullOrEmpty(ControlName))
        return ControlName;
      if (control != null && !string.IsNullOrEmpty(control.Name))
        return control.Name;
      DevExpress.XtraBars.Docking.DockPanel panel = GetDockPanel();
      if (panel != null)
        return panel.ID.ToString();
      return caption;
    }

    protected virtual FloatDocumentForm CreateFloatDocumentForm()
    {
      return new FloatDocumentForm(this);
    }

    internal void Bind(BaseView ownerView, Control documentControl, DocumentContainer documentContainer)
    {
      view = ownerView;
      control = documentControl;
      container = documentContainer;
      if (control != null)
      {
        if (string.IsNullOrEmpty(caption))
          caption = control.Text;
        if (string.IsNullOrEmpty(ControlName))
          ControlName = control.Name;
        control.TextChanged += OnControlTextChanged;
        Form form = control as Form;
        if (form != null && form.Icon != null && properties.UseFormIconAsDocumentImage && imageOptions.Image == null)
          imageOptions.Image = form.Icon.ToBitmap();
      }
      container.Host(control);
    }

    internal void Unbind()
    {
      if (control != null)
        control.TextChanged -= OnControlTextChanged;
      view = null;
    }

    private void OnControlTextChanged(object sender, EventArgs e)
    {
      Caption = control.Text;
    }

    internal void MakeFloat(Point location, Size size)
    {
      if (floatForm == null)
      {
        FloatDocumentForm form = CreateFloatDocumentForm();
        floatForm = form;
        form.StartPosition = FormStartPosition.Manual;
        form.Location = floatLocation ?? location;
        form.ClientSize = floatSize.IsEmpty ? size : floatSize;
        form.Text = caption;
      }
      if (container.Parent != null)
        container.Parent.Controls.Remove(container);
      floatForm.Controls.Add(container);
      Form owner = Manager == null || Manager.Host == null ? null : Manager.Host.FindForm();
      floatForm.Show(owner);
      RaiseParentChanged();
    }

    internal void EndFloat()
    {
      if (floatForm == null)
        return;
      Form form = floatForm;
      floatForm = null;
      form.Controls.Remove(container);
      form.Hide();
      form.Dispose();
    }

    internal void RaiseParentChanged()
    {
      if (ParentChanged != null)
        ParentChanged(this, new DocumentEventArgs(this));
    }

    internal virtual void OnAppearanceChanged()
    {
      if (view != null)
        view.OnDocumentAppearanceChanged(this);
    }

    protected override void OnDispose()
    {
      EndFloat();
      if (view != null && view.Documents.Contains(this))
        view.RemoveDocumentCore(this, true);
      base.OnDispose();
    }
  }

  public class BaseDocumentCollection : BaseMutableList<BaseDocument>
  {
    public BaseDocument this[Control control]
    {
      get { return FindFirst(d => d.Control == control); }
    }
  }
}
