// Stand-in for the controls of DevExpress.XtraBars.Docking2010 that hold documents: the host that fills the form in
// place of the MDI client, the container of one document's control, and the form a floating document lives in.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars.Docking2010
{
  /// <summary>What a documents host shows: the view whose layout it lays out.</summary>
  public interface IDocumentsHostOwner
  {
    DocumentManager Manager { get; }

    void LayoutHost(Control host);
  }

  /// <summary>The control that fills the form and holds the view's document groups.</summary>
  [ToolboxItem(false)]
  public class DocumentsHost : ContainerControl
  {
    public DocumentsHost(IDocumentsHostOwner owner)
    {
      Owner = owner;
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
    }

    public IDocumentsHostOwner Owner { get; internal set; }

    /// <summary>The containers of the documents laid out in this host.</summary>
    public DocumentContainer[] Containers
    {
      get
      {
        BaseView view = Owner as BaseView;
        if (view == null)
          return new DocumentContainer[0];
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(view.Documents, d => d.Container), c => c != null && !c.IsDisposed && !(c.Parent is Form)));
      }
    }

    internal void Relayout()
    {
      if (Owner != null)
        Owner.LayoutHost(this);
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      BaseView view = Owner as BaseView;
      // Mono raises Enter before the focus has moved in; the view tells of it once the focus is inside (IsFocused).
      if (view != null && IsHandleCreated)
        BeginInvoke(new MethodInvoker(view.RaiseGotFocus));
      else if (view != null)
        view.RaiseGotFocus();
    }
  }

  /// <summary>Holds the control of one document inside its tab.</summary>
  [ToolboxItem(false)]
  public class DocumentContainer : ContainerControl
  {
    private readonly BaseDocument document;

    public DocumentContainer(BaseDocument document)
    {
      this.document = document;
      Dock = DockStyle.Fill;
    }

    public BaseDocument Document
    {
      get { return document; }
    }

    /// <summary>The document manager the document belongs to.</summary>
    public DocumentManager Manager
    {
      get { return document == null ? null : document.Manager; }
    }

    /// <summary>Puts the document's control (a form is made a child window) in this container.</summary>
    internal void Host(Control control)
    {
      if (control == null)
        return;
      Form form = control as Form;
      if (form != null)
      {
        if (form.MdiParent != null)
          form.MdiParent = null;
        form.TopLevel = false;
        form.FormBorderStyle = FormBorderStyle.None;
      }
      control.Dock = DockStyle.Fill;
      if (control.Parent != this)
        Controls.Add(control);
      control.Visible = true;
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      if (document.View != null)
        document.View.SetActiveDocument(document);
    }
  }

  /// <summary>The base of the forms floating documents are shown in; raises MdiActivate when the form is activated.</summary>
  [ToolboxItem(false)]
  public class BaseFloatDocumentForm : Form
  {
    public event EventHandler MdiActivate;

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      if (MdiActivate != null)
        MdiActivate(this, e);
    }
  }

  /// <summary>The form a floating document is shown in.</summary>
  [ToolboxItem(false)]
  public class FloatDocumentForm : BaseFloatDocumentForm
  {
    private readonly BaseDocument document;

    public FloatDocumentForm(BaseDocument document)
    {
      this.document = document;
      FormBorderStyle = FormBorderStyle.Sizable;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      if (document != null)
        Text = document.Caption;
    }

    public BaseDocument Document
    {
      get { return document; }
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      if (document != null && document.View != null)
        document.View.SetActiveFloatDocument(document);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      if (e.CloseReason == CloseReason.UserClosing && document != null && document.View != null && document.View.Controller != null)
      {
        e.Cancel = true;
        document.View.Controller.Close(document);
      }
    }
  }
}
