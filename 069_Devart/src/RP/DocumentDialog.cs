/*
 * Shows one IDocument in a sizeable dialog whose host panel holds a pG control that displays the
 * document's views. The constructor links the document back to this window. It then waits for the
 * document's Initialized event before listening for property changes, handing the document to the
 * control and setting the icon. Loading activates the document after a short delay. Closing offers
 * to save a modified document, saves it, and closes it through the documents service. Commands are
 * routed through the command service to the document and then to the active view's control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;
using System.Globalization;
using Devart.Shell;
namespace RP
{
  internal sealed class DocumentDialog : SizeableDialog, IDocumentWindow, IWindow, IDisposable, IDocumentDialog, IStandaloneWindow, IDialog, ICommandTarget, IWaitable
  {
    private pG fDocumentControl;

    private bool fInClosesView;

    private CommandTargetHelper fCommandTargetHelper;

    private XtraUserControl fPnDocumentHost;
    private IDocumentViewProvider fDocumentViewProvider;

    private WaitOverlayControlHandle fWaitHandle;
    
    private readonly IDocument fDocument;

    private IHelpContext fHelpContext;

    public DocumentDialog(IDocument document) : base()
    {
      this.LayoutInfo = LayoutInfo.DisplayLayout | LayoutInfo.StorageLayout | LayoutInfo.ShowLayoutMenu;
      InitializeComponent();
      fDocument = document;
      ((z4.hd)document).Window = this;
      if (Document is z4.hd invalidation)
        invalidation.Initialized += new EventHandler(DocumentInitialized);
      
      // The document must also provide IDocumentViewProvider; Views and the view-by-id methods
      // read it.
      fDocumentViewProvider = (IDocumentViewProvider)document;

      fPnDocumentHost.SuspendLayout();
      this.SuspendLayout();

      fDocumentControl = new pG();
      fDocumentControl.TabStop = true;
      fDocumentControl.Dock = DockStyle.Fill;
      fDocumentControl.Location = new System.Drawing.Point(0, 0);
      fDocumentControl.Size = new Size(1008, 663);
      fPnDocumentHost.Controls.Add(fDocumentControl);

      fPnDocumentHost.ResumeLayout(false);
      this.ResumeLayout(false);

      fCommandTargetHelper = new CommandTargetHelper();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detaching uses new delegate instances, which still remove the handlers because delegates
        // compare by target and method. Clearing Window stops the document referring to this
        // disposed dialog.
        if (Document is z4.hd invalidation)
        {
          invalidation.PropertyChanged -= new PropertyChangedEventHandler(Document_OnPropertyChanged);
          invalidation.Initialized -= new EventHandler(DocumentInitialized);
          invalidation.Window = null;
        }
        if (fDocumentControl != null)
        {
          fDocumentControl.Dispose();
          fDocumentControl = null;
        }
      }
      base.Dispose(disposing);
    }

    protected override async void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);

      // After the await, execution resumes on the WinForms UI thread, so OnActivate and
      // UpdateCaption run there at least 100 ms after the base load handlers.
      await Task.Delay(100);

      (fDocument as IDocumentInteraction)?.OnActivate();

      UpdateCaption();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // While this flag is set, the public Close returns false instead of starting another close.
      fInClosesView = true;
      try
      {
        bool saveChanges = Document.Modified;
        // An OK dialog result skips the prompt, and a modified document is saved silently.
        if (saveChanges && this.DialogResult != DialogResult.OK)
        {
          string message = string.Format(CultureInfo.CurrentCulture, ShellSR.DocumentModification, Document.Name);

          switch (ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, message, ServiceManager.Messages.DefaultCaption,
            new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton },
            0, 2, MessageIcon.Question))
          {
            // Yes keeps saveChanges true and marks the dialog OK. No closes without saving. Cancel
            // keeps the dialog open.
            case 0:
              {
                this.DialogResult = DialogResult.OK;
                break;
              }
            case 1:
              {
                saveChanges = false;
                break;
              }
            case 2:
              {
                saveChanges = false;
                e.Cancel = true;
                break;
              }
          }
        }

        if (!e.Cancel && saveChanges)
        {
          try
          {
            // saveChanges is true whenever this line runs, so the HideQuestion option is the one
            // passed.
            ServiceManager.Documents.SaveDocument(Document, saveChanges ? SaveOptions.HideQuestion : SaveOptions.HideMessages, null);
          }
          catch (DbException exception)
          {
            // A database error during saving is reported and cancels the close, so the unsaved
            // edits stay in the open dialog.
            ServiceManager.HandleException(this, exception);
            e.Cancel = true;
          }
        }

        base.OnClosing(e);
        
        if (!e.Cancel)
        {
          // The document is closed only after every handler has had the chance to cancel.
          ServiceManager.SyncInvoke.InvokeIfRequired(() => ServiceManager.Documents.CloseDocument(Document, SaveOptions.HideMessages));
        }
      }
      finally
      {
        fInClosesView = false;
      }
    }

    protected override void OnHelpRequested(HelpEventArgs e)
    {
      // With focus inside the document control, F1 goes to the F1Help command; anywhere else in
      // the dialog it opens the dialog's own help topic.
      if (fDocumentControl.ContainsFocus)
        ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
      else
        ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);

      e.Handled = true;
    }

    private void InitializeComponent()
    {
      this.fPnDocumentHost = new XtraUserControl();
      this.SuspendLayout();
      //
      //fPnDocumentHost
      //
      this.fPnDocumentHost.Dock = System.Windows.Forms.DockStyle.Fill;
      this.fPnDocumentHost.Location = new System.Drawing.Point(0, 0);
      this.fPnDocumentHost.Margin = new System.Windows.Forms.Padding(0);
      this.fPnDocumentHost.Name = "pnDocumentHost";
      this.fPnDocumentHost.Size = new System.Drawing.Size(1008, 720);
      this.fPnDocumentHost.TabIndex = 105;
      //
      //DocumentDialog
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
      this.ClientSize = new System.Drawing.Size(1008, 720);
      this.Controls.Add(this.fPnDocumentHost);
      this.MinimumSize = new System.Drawing.Size(400, 280);
      this.Name = "DocumentDialog";
      this.ResumeLayout(false);

    }

    public IDocument Document
    {
      get
      {
        return fDocument;
      }
    }

    public IDocumentView ActiveView
    {
      get
      {
        return this.fDocumentControl?.ActiveView;
      }
    }

    public IDocumentViewCollection Views
    {
      get
      {
        return fDocumentViewProvider?.Views;
      }
    }

    #region IWaitable Members
    public void BeginWait()
    {
      // IsWaiting reports true while fWaitHandle is set. EndWait passes the field by reference so
      // WaitOverlayControl.Close can reset it.
      fWaitHandle = WaitOverlayControl.Show(this.fPnDocumentHost, 0);
    }

    public void EndWait()
    {
      WaitOverlayControl.Close(ref fWaitHandle);
    }
    #endregion

    #region View Methods
    /// <summary>
    /// The id-based view methods silently ignore ids that Views.Find does not resolve.
    /// </summary>
    public void CreateView(string viewId)
    {
      IDocumentView view = Views.Find(viewId);
      if (view != null)
        CreateView(view);
    }

    public void ShowView(string viewId, bool fSetFocus)
    {
      IDocumentView view = Views.Find(viewId);
      if (view != null)
        ShowView(view, fSetFocus);
    }

    public void CloseView(string viewId)
    {
      IDocumentView view = Views.Find(viewId);
      if (view != null)
        CloseView(view);
    }

    public void CreateView(IDocumentView view)
    {
      fDocumentControl.bSa(view);
    }

    public void ShowView(IDocumentView view, bool fSetFocus)
    {
      fDocumentControl.XSc(view, fSetFocus);
    }

    public void CloseView(IDocumentView view)
    {
      fDocumentControl.MSs(view);
    }

    public void SwapViews()
    {
    }
    #endregion

    public void UpdateCaption()
    {
      // A trailing asterisk marks unsaved changes. For example, a modified document named Query1
      // is captioned Query1*.
      string caption = MiscUtils.GetShortCaption(Document.Name, this);
      if (Document.Modified)
        caption += "*";

      this.Text = FileUtils.DuplicateMnemonicChar(caption);
    }

    public string Caption
    {
      get
      {
        return this.Text;
      }
      set
      {
        this.Text = value;
      }
    }

    #region IDocumentWindow Members
    public IHelpContext HelpContext
    {
      get
      {
        return fHelpContext;
      }
      set
      {
        fHelpContext = value;
      }
    }

    public void ShowNoActivate()
    {
    }

    /// <summary>
    /// Hides Form.Close. It returns false without closing while OnClosing is running.
    /// </summary>
    public new bool Close()
    {
      if (fInClosesView)
        return false;

      base.Close();
      return true;
    }

    public string ShortcutContext
    {
      get
      {
        // An active view that is not an ICommandTarget yields an empty shortcut context.
        return ((this.ActiveView is ICommandTarget commandTargetView) && commandTargetView != null) ? commandTargetView.ShortcutContext : string.Empty;
      }
    }

    public bool Modified
    {
      get
      {
        return Document.Modified;
      }
    }
    #endregion


    #region IWaitable impl

    public bool IsWaiting
    {
      get
      {
        return fWaitHandle != null;
      }
    }
    #endregion

    #region ICommandTarget Members

    public CommandStatus UpdateCommand(ICommand command, object context)
    {
      return ServiceManager.Commands.UpdateCommand(command, context, GetCommandTargets());
    }

    public CommandStatus InvokeCommand(ICommand command, object context)
    {
      return ServiceManager.Commands.InvokeCommand(command, context, GetCommandTargets());
    }

    #endregion

    #region Private Methods
    private Icon GetDocumentIcon(IDocument document)
    {
      Image image = null;

      if (document is IDocumentPresentation documentPresentation)
      {
        // A negative ImageId means the document has no image.
        if (documentPresentation.ImageId >= 0)
          image = ServiceManager.Images.GetImage(documentPresentation.ImageId);
      }

      // Without an image the method returns null, and DocumentInitialized then leaves the form's
      // icon unchanged.
      if (image == null)
        return null;

      return WinUtils.PngIconFromImage(image, 16);
    }

    private IList<ICommandTarget> GetCommandTargets()
    {
      // The document comes first and the active view's control second, and both lists passed to
      // the command service use this order.
      List<ICommandTarget> result = new List<ICommandTarget>();

      if (Document is ICommandTarget commandTarget)
        result.Add(commandTarget);

      if (this.ActiveView != null)
      {
        commandTarget = ((this.ActiveView.Control is ICommandTarget commandTargetControl) && commandTargetControl != null) ? commandTargetControl : null;
        if (commandTarget != null)
          result.Add(commandTarget);
      }

      return result;
    }
    #endregion

    private void Document_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      UpdateCaption();
    }

    private void DocumentInitialized(object sender,EventArgs e)
    {
      // Property-change listening starts only after initialization, so caption updates begin once
      // the document is ready.
      if (Document is z4.hd invalidation)
        invalidation.PropertyChanged += new PropertyChangedEventHandler(Document_OnPropertyChanged);

      fDocumentControl.bSw(Document);

      Icon icon = GetDocumentIcon(Document);
      if (icon != null)
      {
        this.ShowIcon = true;
        this.Icon = icon;
      }
    }

    #region IWindow impl
    /// <summary>
    /// The explicit IWindow members forward to the corresponding Form members.
    /// </summary>
    bool Devart.Shell.IWindow.Visible
    {
      get
      {
        return this.Visible;
      }
    }

    void Devart.Shell.IWindow.Show()
    {
      this.Show();
    }

    event System.EventHandler Devart.Shell.IWindow.Closed
    {
      add
      {
        this.Closed += value;
      }

      remove
      {
        this.Closed -= value;
      }
    }
    #endregion

    #region IDialog.ShowDialog impl
    System.Windows.Forms.DialogResult IDialog.ShowDialog()
    {
      return this.ShowDialog();
    }

    System.Windows.Forms.DialogResult IDialog.ShowDialog(System.Windows.Forms.IWin32Window owner)
    {
      return this.ShowDialog(owner);
    }
    #endregion

  }
}
