/*
 * Edits one document in a dialog with Reset, OK, Cancel and Help buttons. The constructor lays out
 * the buttons, links the document to this dialog, adds a DocumentHost and subscribes to global
 * active-view and document-changed events, which keep Reset tied to undo availability and OK tied
 * to the modified flag. Loading makes the dialog the active window and document. Closing asks
 * about unsaved changes unless the result is already OK, saves when needed and cancels the close
 * if saving throws a DbException, then queues the document close. Dispose restores the window that
 * was active before and removes the global subscriptions.
 */
using System;
using System.Globalization;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

internal sealed class DocumentEditorDialog : SizeableDialog, IDocumentWindow, ICommandTarget
{
	private DevExpress.XtraEditors.SimpleButton btReset;
	private DevExpress.XtraEditors.SimpleButton btOK;
	private DevExpress.XtraEditors.SimpleButton btCancel;
	private DevExpress.XtraEditors.SimpleButton btHelp;
	private DocumentHost flContent;
	private LineControl bottomLine;
	private IDocument doc;
	private IHelpContext helpContext;
	private ArrayList selObjects;
	private CommandTargetHelper targetHelper;
	/// <summary>
	/// Set whenever any button loses focus and cleared when focus leaves the content; OnHelpClick
	/// uses it to pick the help keyword.
	/// </summary>
	private bool inHelpClick;
	/// <summary>
	/// The window that was active before the dialog opened; Dispose makes it active again and then
	/// drops the reference.
	/// </summary>
	private IWindow oldActiveWindow;

	public DocumentEditorDialog(IDocument doc, IWindow oldActiveWindow)
	{
		// Layout flags are set before InitializeComponent builds the controls.
		this.LayoutInfo = LayoutInfo.ResizableDialog | LayoutInfo.Font8pt_Default;
		this.InitializeComponent();
		// Replaces the designer's button texts with resource strings.
		this.Init();
		this.doc = doc;
		doc.Window = this;
		this.flContent = new DocumentHost();
		flContent.TabStop = true;
		flContent.Dock = DockStyle.Fill;
		flContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.flContent.Location = new Point(0, 0);
		this.flContent.Size = new Size(640, 463);
		this.flContent.OpenDocument(doc);
		this.Controls.Add(this.flContent);
		// These subscriptions are on shared services, so Dispose must remove them or the services
		// would keep calling into a disposed dialog.
		ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(OnActiveViewChanged);
		ServiceManager.Documents.DocumentChanged += new DocumentEventHandler(OnDocumentChanged);
		targetHelper = new CommandTargetHelper();
		Shell.RegisterStandardHandlers(targetHelper);

		// All four buttons share one handler that sets inHelpClick.
		btReset.LostFocus += new EventHandler(OnButtonLostFocus);
		btOK.LostFocus += new EventHandler(OnButtonLostFocus);
		btCancel.LostFocus += new EventHandler(OnButtonLostFocus);
		btHelp.LostFocus += new EventHandler(OnButtonLostFocus);
		flContent.Leave += new EventHandler(OnDocumentContentLeave);
		this.oldActiveWindow = oldActiveWindow;
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged(e);
		// Focus moves to the content whenever visibility changes, so keyboard input goes to the
		// editor and not to a button.
		flContent.Focus();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (oldActiveWindow != null)
			{
				// If the previous window is a document window its document becomes active again as
				// well.
				ServiceManager.Windows.ActiveWindow = oldActiveWindow;
				IDocumentWindow docWindow = oldActiveWindow as IDocumentWindow;
				if (docWindow != null)
					ServiceManager.Documents.ActiveDocument = docWindow.Document;
				oldActiveWindow = null;
			}

			doc.Window = null;
			ServiceManager.Windows.WindowActiveViewChanged -= new DocumentWindowEventHandler(OnActiveViewChanged);
			ServiceManager.Documents.DocumentChanged -= new DocumentEventHandler(OnDocumentChanged);

			if (flContent != null)
			{
				((Component)flContent).Dispose();
				flContent = null;
			}
		}
		base.Dispose(disposing);
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		this.OnDocumentStateChanged();
		// Makes the dialog and its document active once the form has loaded.
		ServiceManager.Windows.ActiveWindow = this;
		ServiceManager.Documents.ActiveDocument = doc;
	}

	protected override void OnClosing(CancelEventArgs e)
	{
		// Modified and not closing with OK: button 0 (Yes) sets OK and keeps needSave; button 1
		// (No) discards; button 2 (Cancel) keeps the dialog open. Closing with OK saves without
		// asking.
		bool needSave = doc.Modified;

		if (needSave && DialogResult != DialogResult.OK)
		{
			switch (ServiceManager.Messages.ShowCustomMessage(null, string.Format(CultureInfo.CurrentCulture, ShellSR.DocumentModification, this.Document.Name), ServiceManager.Messages.DefaultCaption, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Question))
			{
				case 0:
					DialogResult = DialogResult.OK;
					break;
				case 1:
					needSave = false;
					break;
				case 2:
					needSave = false;
					e.Cancel = true;
					break;
			}
		}

		if (!e.Cancel && needSave)
		{
			try
			{
				// A DbException from the save is reported and keeps the dialog open; other
				// exceptions are not caught here.
				ServiceManager.Documents.SaveDocument(doc, needSave ? SaveOptions.AlwaysSave : SaveOptions.DocumentWillBeClosed, null);
			}
			catch (DbException ex)
			{
				ServiceManager.HandleException(this, ex);
				e.Cancel = true;
			}
		}

		// The base handlers run after the decision, and the document close is queued through
		// SyncInvoke so it runs after this closing handler has returned.
		base.OnClosing(e);
		if (!e.Cancel)
			ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(CloseDocument), null);
	}

	protected override void OnHelpRequested(HelpEventArgs e)
	{
		// With focus in the content, the first keyword of the help context is shown; otherwise the
		// general dialog keyword. The event is always marked handled.
		if (this.flContent.ContainsFocus)
		{
			HelpKeyword keyword = (this.helpContext as UserContextHelpContext).Keywords[0];
			ServiceManager.Help.ShowHelpFromF1Keyword(keyword.Value);
		}
		else
		{
			ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
		}
		e.Handled = true;
	}

	/// <summary>
	/// Builds the layout for a 640 by 520 client area: a separator line at y 473 and buttons at y
	/// 485. Reset and OK start disabled until document events enable them; OK and Cancel serve as
	/// the accept and cancel buttons.
	/// </summary>
	private void InitializeComponent()
	{
		this.btReset = new DevExpress.XtraEditors.SimpleButton();
		this.btOK = new DevExpress.XtraEditors.SimpleButton();
		this.btCancel = new DevExpress.XtraEditors.SimpleButton();
		this.btHelp = new DevExpress.XtraEditors.SimpleButton();
		this.bottomLine = new LineControl();
		this.SuspendLayout();
		// 
		// bottomLine
		// 
		this.bottomLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.bottomLine.Location = new Point(0, 473);
		this.bottomLine.Name = "bottomLine";
		this.bottomLine.Size = new Size(640, 2);
		this.bottomLine.TabIndex = 100;
		// 
		// btReset
		// 
		this.btReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.btReset.AutoSize = true;
		this.btReset.Enabled = false;
		this.btReset.Location = new Point(10, 485);
		this.btReset.Name = "btReset";
		this.btReset.Size = new Size(80, 25);
		this.btReset.TabIndex = 101;
		this.btReset.Click += new EventHandler(OnResetClick);
		this.btReset.Text = "Reset";
		// 
		// btOK
		// 
		this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.btOK.DialogResult = DialogResult.OK;
		this.btOK.Enabled = false;
		this.btOK.Location = new Point(395, 485);
		this.btOK.Name = "btOK";
		this.btOK.Size = new Size(75, 25);
		this.btOK.TabIndex = 102;
		this.btOK.Text = "OK";
		// 
		// btCancel
		// 
		this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.btCancel.DialogResult = DialogResult.Cancel;
		this.btCancel.Location = new Point(475, 485);
		this.btCancel.Name = "btCancel";
		this.btCancel.Size = new Size(75, 25);
		this.btCancel.TabIndex = 103;
		this.btCancel.Text = "Cancel";
		// 
		// btHelp
		// 
		this.btHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.btHelp.Location = new Point(555, 485);
		this.btHelp.Name = "btHelp";
		this.btHelp.Size = new Size(75, 25);
		this.btHelp.TabIndex = 104;
		this.btHelp.Click += new EventHandler(OnHelpClick);
		this.btHelp.Text = "Help";
		// 
		// DocumentEditorForm
		// 
		this.AcceptButton = this.btOK;
		this.CancelButton = this.btCancel;
		this.ClientSize = new Size(640, 520);
		this.Controls.AddRange(new Control[] { this.btReset,
			this.btOK,
			this.btCancel,
			this.btHelp,
			this.bottomLine});
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new Size(400, 280);
		this.Name = "DocumentEditorForm";
		this.ShowInTaskbar = false;
		this.SizeGripStyle = SizeGripStyle.Hide;
		this.StartPosition = FormStartPosition.CenterParent;
		this.ResumeLayout(false);
	}

	private void Init()
	{
		this.btReset.Text = ShellRes.DocumentDialog_btReset_Text;
		this.btOK.Text = ShellRes.DocumentDialog_btOK_Text;
		this.btCancel.Text = ShellRes.DocumentDialog_btCancel_Text;
		this.btHelp.Text = ShellRes.DocumentDialog_btHelp_Text;
	}

	#region IDocumentWindow Members

	public IDocument Document
	{
		get { return doc; }
	}

	public IDocumentView ActiveView
	{
		get
		{
			if (flContent != null)
				return this.flContent.ActiveView;
			return null;
		}
		set
		{
			if (flContent.ActiveView != value)
			{
				if (value != null)
				{
					// A view is also opened through the document when it has no control yet, not
					// only when it is hidden.
					if (!value.Visible || value.Control == null)
						this.doc.OpenView(value);
				}
				flContent.ActiveView = value;
			}
		}
	}

	public IHierarchy Hierarchy
	{
		get { return doc.Hierarchy; }
	}

	public INode Item
	{
		get { return doc.Item; }
	}

	public void OpenView(IDocumentView view)
	{
		this.flContent.OpenView2(view);
	}

	public void CloseView(IDocumentView view)
	{
		this.flContent.CloseView(view);
	}

	public void SwapViews()
	{
		// View swapping is not available in the dialog.
		throw new NotSupportedException();
	}

	public void OnDocumentStateChanged()
	{
		string caption = MiscUtils.GetShortCaption(doc.Name, this);
		if (doc.Modified)
			caption += "*";
		this.Text = FileUtils.DuplicateMnemonicChar(caption);
	}

	public void OnDocumentClosed() { }

	#endregion

	#region IWindow Members

	public string Caption
	{
		get { return this.Text; }
	}

	public void SetCaption(string value)
	{
		this.Text = value;
	}

	public object SelectedObject
	{
		get
		{
			if (selObjects != null && selObjects.Count > 0)
				return selObjects[0];
			return null;
		}
		set { SetSelectedObject(value, false); }
	}

	public ICollection SelectedObjects
	{
		get { return selObjects; }
		set { SetSelectedObject(value, true); }
	}

	public IHelpContext HelpContext
	{
		get { return this.helpContext; }
		set { this.helpContext = value; }
	}

	bool IWindow.Visible
	{
		get { return this.Visible; }
	}

	void IWindow.Activate()
	{
		// Only activates the form; the service-level active window and document are set in OnLoad.
		base.Activate();
	}

	public void ShowNoActivate() { }

	public bool Close()
	{
		base.Close();
		// A modal dialog reports success when a DialogResult was set; a modeless one reports
		// whether it is now disposed.
		return Modal ? DialogResult != DialogResult.None : IsDisposed;
	}

	#endregion

	#region ICommandTarget Members

	public string ShortcutContext
	{
		get
		{
			ICommandTarget target = this.ActiveView as ICommandTarget;
			if (target == null)
				return string.Empty;
			else
				return target.ShortcutContext;
		}
	}

	public void RegisterCommandHandlers(string commandName, string commandGroup,
		CommandHandler invoke, CommandHandler update)
	{
		throw new InvalidOperationException();
	}

	public CommandStatus UpdateCommand(ICommand command, object instance)
	{
		return ServiceManager.Commands.UpdateCommand(command, instance, GetDocumentTargetsChain());
	}

	public CommandStatus InvokeCommand(ICommand command, object instance)
	{
		IList<ICommandTarget> targetsChain = GetDocumentTargetsChain();

		CommandStatus status = ServiceManager.Commands.InvokeCommand(command, instance, targetsChain);

		// After an Undo, the same command is updated through the same chain to decide whether
		// Reset stays enabled.
		if (command.Name == "Undo" && command.Group == "Standard")
		{
			CommandStatus updateStatus = ServiceManager.Commands.UpdateCommand(command, instance, targetsChain);
			btReset.Enabled = (updateStatus == CommandStatus.OK) && command.Enabled;
		}

		return status;
	}

	#endregion

	private void SetSelectedObject(object obj, bool isCollection)
	{
		WindowService.SetSelectedObject(ref this.selObjects, obj, isCollection);
		IPropertyBrowserService service = ServiceManager.TryGetService<IPropertyBrowserService>();
		if (service != null)
			service.UpdateSelectedObject(false);
	}

	private IList<ICommandTarget> GetDocumentTargetsChain()
	{
		List<ICommandTarget> targetsChain = new List<ICommandTarget>();

		ICommandTarget target = doc as ICommandTarget;
		if (target != null)
			targetsChain.Add(target);

		if (this.ActiveView != null)
		{
			target = this.ActiveView.Control as ICommandTarget;
			if (target != null)
				targetsChain.Add(target);
		}

		targetsChain.Add(this.targetHelper);

		return targetsChain;
	}

	/// <summary>
	/// True only when the Undo command exists, updating it returns OK and the command is enabled
	/// after that update.
	/// </summary>
	private bool IsUndoAvailable()
	{
		ICommand undo = ServiceManager.Commands.FindCommand("Undo", "Standard");
		return (undo != null && ServiceManager.Commands.UpdateCommand(undo,
			null, this.GetDocumentTargetsChain()) == CommandStatus.OK && undo.Enabled);
	}

	private void OnDocumentChanged(IDocument document)
	{
		// Events for other documents are ignored; Reset follows CanUndo and OK follows Modified.
		if (document == doc)
		{
			this.btReset.Enabled = document.CanUndo;
			this.btOK.Enabled = document.Modified;
		}
	}

	private void OnActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
	{
		// Compared against the document's window reference, which the constructor set to this
		// dialog.
		if (window == this.Document.Window)
			this.btReset.Enabled = IsUndoAvailable();
	}

	/// <summary>
	/// Reset performs a single Undo step and then refreshes both buttons from the new state.
	/// </summary>
	private void OnResetClick(object sender, EventArgs e)
	{
		ICommand undo = ServiceManager.Commands.FindCommand("Undo", "Standard");
		if (undo != null)
			ServiceManager.Commands.InvokeCommand(undo, null,
				this.GetDocumentTargetsChain());

		this.btOK.Enabled = doc.Modified;
		this.btReset.Enabled = IsUndoAvailable();
	}

	private void OnHelpClick(object sender, EventArgs e)
	{
		if (this.inHelpClick)
		{
			ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
		}
		else
		{
			HelpKeyword keyword = (this.helpContext as UserContextHelpContext).Keywords[0];
			ServiceManager.Help.ShowHelpFromF1Keyword(keyword.Value);
		}
	}

	/// <summary>
	/// Shared handler for all four buttons.
	/// </summary>
	private void OnButtonLostFocus(object sender, EventArgs e)
	{
		this.inHelpClick = true;
	}

	private void OnDocumentContentLeave(object sender, EventArgs e)
	{
		this.inHelpClick = false;
	}

	private void CloseDocument()
	{
		// Saving was already decided in OnClosing, so the document is closed with
		// DocumentWillBeClosed.
		ServiceManager.Documents.CloseDocument(doc, SaveOptions.DocumentWillBeClosed);
	}
}
