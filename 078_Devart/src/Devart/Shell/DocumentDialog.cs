/*
 * A modal dialog hosts one document's views and closes through OK or Cancel, while Reset undoes
 * the last change. The constructor binds the document to this window, opens each visible view that
 * has a control and subscribes to shell window and document events. OnLoad makes the dialog the
 * active window and document, and Dispose unsubscribes and returns activation to the window that
 * was active before. Commands run through a chain of the document, the active view's control and a
 * helper holding the shell's document handlers. Closing asks whether to save a modified document
 * unless OK was pressed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Data.Common;
using Devart.Shell.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  internal sealed class DocumentDialog : SizeableDialog, IDocumentWindow, ICommandTarget
  {
    Button btReset;
    Button btOK;
    Button btCancel;
    Button btHelp;
    DocumentHostControl documentHostControl;
    LineControl bottomLine;
    IDocument document;
    IHelpContext helpContext;
    ArrayList selectedObjects;
    CommandTargetHelper commandTargetHelper;
    /// <summary>
    /// True after one of the four buttons loses focus and false after focus leaves the document
    /// host; it decides which help the Help button shows.
    /// </summary>
    bool shouldOpenLocalHelp;
    /// <summary>
    /// Dispose reactivates this window, and its document too if it is a document window, then
    /// clears the field.
    /// </summary>
    IWindow prevActiveWindow;

    public DocumentDialog(IDocument document, IWindow prevActiveWindow)
    {
      LayoutInfo = LayoutInfo.All;
      InitializeComponent();
      InitializeStrings();

      this.document = document;
      document.Window = this;

      documentHostControl = new DocumentHostControl(document);
      documentHostControl.TabStop = true;
      documentHostControl.Dock = DockStyle.Fill;
      documentHostControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      documentHostControl.Location = new System.Drawing.Point(0, 0);
      documentHostControl.Size = new System.Drawing.Size(640, 463);
      for (int i = 0; i < document.Views.Count; i++)
      {
        IDocumentView view = document.Views[i];
        if (view.Visible && view.Control != null)
        {
          documentHostControl.OpenView(view);
          // A view becomes active only if it was opened; if InitialView names a hidden view or one
          // without a control, no view is made active here.
          if (document.InitialView == view.Name)
            documentHostControl.ActiveView = view;
        }
      }
      Controls.Add(documentHostControl);

      ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(this.Windows_WindowActiveViewChanged);
      ServiceManager.Documents.DocumentChanged += new DocumentEventHandler(this.Documents_DocumentChanged);

      commandTargetHelper = new CommandTargetHelper();
      // Document command handlers are registered on this helper, which is always the last entry of
      // the command target chain.
      Shell.RegisterDocumentCommandHandlers(commandTargetHelper);

      btReset.LostFocus += new EventHandler(btReset_LostFocus);
      btOK.LostFocus += new EventHandler(btReset_LostFocus);
      btCancel.LostFocus += new EventHandler(btReset_LostFocus);
      btHelp.LostFocus += new EventHandler(btReset_LostFocus);

      documentHostControl.Leave += new EventHandler(documentHostControl_Leave);

      this.prevActiveWindow = prevActiveWindow;
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      // Focus moves to the hosted views whenever visibility changes, so the dialog opens with the
      // document focused rather than a button.
      documentHostControl.Focus();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Activation goes back to the previous window before this one is torn down, and a previous
        // document window also becomes the active document again.
        if (prevActiveWindow != null)
        {
          ServiceManager.Windows.ActiveWindow = prevActiveWindow;

          IDocumentWindow wnd = prevActiveWindow as IDocumentWindow;
          if (wnd != null)
            ServiceManager.Documents.ActiveDocument = wnd.Document;
          prevActiveWindow = null;
        }

        // Detaching document.Window and the shell event handlers keeps the services from calling
        // into a disposed dialog.
        document.Window = null;
        ServiceManager.Windows.WindowActiveViewChanged -= new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);
        ServiceManager.Documents.DocumentChanged -= new DocumentEventHandler(Documents_DocumentChanged);

        if (documentHostControl != null)
        {
          documentHostControl.Dispose();
          documentHostControl = null;
        }
      }

      base.Dispose(disposing);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      OnDocumentStateChanged();

      ServiceManager.Windows.ActiveWindow = this;
      ServiceManager.Documents.ActiveDocument = document;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // After OK, a modified document is saved without a question; otherwise the user picks Yes,
      // No or Cancel.
      bool save = document.Modified;
      if (save && DialogResult != DialogResult.OK)
      {
        string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.DocumentModification, Document.Name);
        int res = ServiceManager.Messages.ShowCustomMessage(null, msg, ServiceManager.Messages.DefaultCaption,
          new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton },
          0,
          2, MessageBoxIcon.Question);
        // Index 0 (Yes) saves and turns the result into OK, 1 (No) closes without saving, and 2
        // (Cancel) keeps the dialog open.
        switch (res)
        {
          case 0: /*Yes*/ DialogResult = DialogResult.OK; break;
          case 1: /*No*/ save = false; break;
          case 2: /*Cancel*/ save = false;
            e.Cancel = true;
            break;
        }
      }

      if (!e.Cancel)
        try 
        {
          // A database error while closing is reported and cancels the close, so the dialog stays
          // open with the document still attached.
          ServiceManager.Documents.CloseDocument(document, save ? SaveOptions.Save : SaveOptions.NoSave); 
        }
        catch (DbException ex)
        {
          ServiceManager.HandleException(this, ex);
          e.Cancel = true;
        }

      base.OnClosing(e);
    }

    protected override void OnHelpRequested(HelpEventArgs e)
    {
      // F1 inside the hosted views asks the view for context help through the F1Help command;
      // anywhere else it shows the dialog's own help keyword.
      if (documentHostControl.ContainsFocus)
        ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
      else
        ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
      e.Handled = true;
    }

    #region Windows Forms Designer generated code
    private void InitializeComponent()
    {
      this.btReset = new Button();
      this.btCancel = new Button();
      this.btOK = new Button();
      this.btHelp = new Button();
      this.bottomLine = new LineControl();
      this.SuspendLayout();
      // 
      // bottomLine
      // 
      this.bottomLine.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left) |
        AnchorStyles.Right;
      this.bottomLine.Location = new Point(0, 473);
      this.bottomLine.Name = "bottomLine";
      this.bottomLine.Size = new Size(640, 2);
      this.bottomLine.TabIndex = 100;
      // 
      // btReset
      // 
      this.btReset.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
      this.btReset.AutoSize = true;
      this.btReset.Enabled = false;
      this.btReset.FlatStyle = FlatStyle.System;
      this.btReset.Location = new Point(10, 485);
      this.btReset.Name = "btReset";
      this.btReset.Size = new Size(75, 25);
      this.btReset.TabIndex = 101;
      this.btReset.Click += new EventHandler(this.btReset_Click);
      this.btReset.Text = "Reset";
      // 
      // btOK
      // 
      this.btOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Enabled = false;
      this.btOK.FlatStyle = FlatStyle.System;
      this.btOK.Location = new Point(395, 485);
      this.btOK.Name = "btOK";
      this.btOK.Size = new Size(75, 25);
      this.btOK.TabIndex = 102;
      this.btOK.Text = "OK";
      // 
      // btCancel
      // 
      this.btCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.FlatStyle = FlatStyle.System;
      this.btCancel.Location = new Point(475, 485);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 25);
      this.btCancel.TabIndex = 103;
      this.btCancel.Text = "Cancel";
      // 
      // btHelp
      // 
      this.btHelp.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
      this.btHelp.FlatStyle = FlatStyle.System;
      this.btHelp.Location = new Point(555, 485);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new Size(75, 25);
      this.btHelp.TabIndex = 104;
      this.btHelp.Click += new EventHandler(this.btHelp_Click);
      this.btHelp.Text = "Help";
      // 
      // DocumentEditorForm
      // 
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(640, 520);
      this.Controls.AddRange(new Control[] {
        this.btReset,
        this.btOK,
        this.btCancel,
        this.btHelp,
        this.bottomLine});
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new Size(400, 280);
      this.Name = "DocumentEditorForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ResumeLayout(false);

    }
    #endregion

    private void InitializeStrings()
    {
      btReset.Text = ShellRes.DocumentDialog_btReset_Text;
      btOK.Text = ShellRes.DocumentDialog_btOK_Text;
      btCancel.Text = ShellRes.DocumentDialog_btCancel_Text;
      btHelp.Text = ShellRes.DocumentDialog_btHelp_Text;
    }

    #region IDocumentWindow members

    public IDocument Document
    {
      get { return document; }
    }

    public IDocumentView ActiveView
    {
      get { return documentHostControl == null ? null : documentHostControl.ActiveView; }
      set
      {
        // Setting the view that is already active does nothing; a hidden view is first opened
        // through the document and then made active.
        if (documentHostControl.ActiveView != value)
        {
          if (value != null && !value.Visible)
            document.OpenView(value);
          documentHostControl.ActiveView = value;
        }
      }
    }

    public IHierarchy Hierarchy
    {
      get { return document.Hierarchy; }
    }

    public INode Item
    {
      get { return document.Item; }
    }

    public bool DrawBorders
    {
      get { return documentHostControl.DrawBorders; }
      set { documentHostControl.DrawBorders = value; }
    }

    public void OnViewOpen(IDocumentView view)
    {
      documentHostControl.OpenView(view);
    }

    public void CloseView(IDocumentView view)
    {
      documentHostControl.CloseView(view);
    }

    public void SwapViews(IDocumentView view1, IDocumentView view2)
    {
    }

    public void OnDocumentStateChanged()
    {
      // A modified document gets a trailing asterisk, so a short caption Query1 becomes Query1*,
      // and the text then passes through DuplicateMnemonicChar before it becomes the title.
      string text = MiscUtils.GetShortCaption(document.Name, this);
      if (document.Modified)
        text += "*";
      Text = FileUtils.DuplicateMnemonicChar(text);
    }

    public void OnDocumentClosed()
    {
    }

    #endregion

    #region IToolWindow members
    public string Caption
    {
      get { return Text; }
      set { Text = value; }
    }

    public object SelectedObject
    {
      get { return selectedObjects != null && selectedObjects.Count > 0 ? selectedObjects[0] : null; }
      set { SetSelectedObjects(value, false); }
    }

    public ICollection SelectedObjects
    {
      get { return selectedObjects; }
      set { SetSelectedObjects(value, true); }
    }

    public IHelpContext HelpContext
    {
      get { return helpContext; }
      set { helpContext = value; }
    }

    #endregion

    #region IWindow members

    void IWindow.Activate()
    {
      Activate();
    }

    void IWindow.Close()
    {
      Close();
    }

    bool IWindow.Visible
    {
      get { return Visible; }
      set { Visible = value; }
    }
    #endregion

    public void ShowNoActivate()
    {
    }

    public string ShortcutContext
    {
      get
      {
        ICommandTarget cmdTarget = ActiveView as ICommandTarget;
        return cmdTarget == null ? string.Empty : cmdTarget.ShortcutContext;
      }
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      // Handlers cannot be added through this window, because document handlers live on
      // commandTargetHelper.
      throw new InvalidOperationException();
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return ServiceManager.Commands.UpdateCommand(command, instance, GetCommandTargetChain());
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      System.Collections.Generic.IList<ICommandTarget> chain = GetCommandTargetChain();
      CommandStatus res = ServiceManager.Commands.InvokeCommand(command, instance, chain);
      // After Undo runs, Reset stays enabled only while Undo is still supported and enabled, so it
      // turns off once nothing is left to undo.
      if (command.Name == "Undo" && command.Group == "Standard")
      {
        CommandStatus status = ServiceManager.Commands.UpdateCommand(command, instance, chain);
        btReset.Enabled = status == CommandStatus.Supported && command.Enabled;
      }
      return res;
    }

    private void SetSelectedObjects(object selection, bool addAsCollection)
    {
      // The shared helper rewrites the list by reference, and then the property browser, if that
      // service exists, is asked to refresh.
      WindowService.SetSelectedObjects(ref selectedObjects, selection, addAsCollection);

      IPropertyBrowserService pbs = ServiceManager.TryGetService<IPropertyBrowserService>();
      if (pbs != null)
        pbs.UpdateSelectedObject(false);
    }

    System.Collections.Generic.IList<ICommandTarget> GetCommandTargetChain()
    {
      // The chain runs in this order: document, active view's control, then the helper; the first
      // two appear only when they implement ICommandTarget.
      System.Collections.Generic.List<ICommandTarget> chain = new System.Collections.Generic.List<ICommandTarget>();
      ICommandTarget cmdTarget = document as ICommandTarget;
      if (cmdTarget != null)
        chain.Add(cmdTarget);
      if (ActiveView != null)
      {
        cmdTarget = ActiveView.Control as ICommandTarget;
        if (cmdTarget != null)
          chain.Add(cmdTarget);
      }
      chain.Add(commandTargetHelper);
      return chain;
    }

    bool CanReset()
    {
      // Reset is available only when the standard Undo command exists, is supported by this chain
      // and is enabled.
      ICommand cmd = ServiceManager.Commands.FindCommand("Undo", "Standard");
      if (cmd != null)
      {
        CommandStatus cmdStatus = ServiceManager.Commands.UpdateCommand(cmd, null, GetCommandTargetChain());
        return cmdStatus == CommandStatus.Supported && cmd.Enabled;
      }

      return false;
    }

    private void Documents_DocumentChanged(IDocument document)
    {
      if (document == this.document)
        btReset.Enabled = btOK.Enabled = document.CanUndo;
    }

    private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView view, IDocumentView oldView)
    {
      // Reset depends on the active view's command target, so it is checked again when this
      // document window switches views.
      if (window == Document.Window)
        btReset.Enabled = CanReset();
    }

    private void btReset_Click(object sender, EventArgs e)
    {
      ICommand cmd = ServiceManager.Commands.FindCommand("Undo", "Standard");
      if (cmd != null)
        ServiceManager.Commands.InvokeCommand(cmd, null, GetCommandTargetChain());

      // After undoing, OK stays enabled only while the document is still modified.
      btOK.Enabled = document.Modified;
      btReset.Enabled = CanReset();
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
      // If focus was on OK, clicking Help fires OK's LostFocus, so the dialog's own help is shown;
      // if focus was in a view, the host's Leave fires, so F1Help asks the view for context help.
      if (shouldOpenLocalHelp)
        ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
      else
        ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
    }

    private void btReset_LostFocus(object sender, EventArgs e)
    {
      shouldOpenLocalHelp = true;
    }

    private void documentHostControl_Leave(object sender, EventArgs e)
    {
      shouldOpenLocalHelp = false;
    }
  }
}
