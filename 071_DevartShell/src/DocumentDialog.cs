/*
 * Shows a document's views in a modal dialog with Reset, OK, Cancel and Help buttons, acting as
 * that document's window while open. The constructor binds the document to the dialog and
 * subscribes to shell-wide document and view events; Dispose undoes both and restores the window
 * and document that were active before. Commands are routed through a chain of the document, the
 * active view's control and a shared helper. Reset runs the Standard Undo command, OK is enabled
 * only while the document is modified, and closing without OK asks whether to save before the
 * document is closed asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Globalization;
using System.ComponentModel.Design;
using System.Data.Common;
using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Resources;

namespace Devart.Shell
{
	#region DocumentDialog class

	/// <summary>
	/// Plays the document-window role for the shell's window, command and property-browser
	/// services, in modal form.
	/// </summary>
	internal sealed class DocumentDialog : SizeableDialog, IDocumentWindow, ISelectedObjectsContainer, ICommandTarget
	{
		private SimpleButton btReset;
		private SimpleButton btOK;
		private SimpleButton btCancel;
		private SimpleButton btHelp;
		private DocumentHostControl documentHostControl;
		LineControl bottomLine;

		private IDocument document;
		private IHelpContext helpContext;
		private ArrayList selectedObjects;
	
		private Common.CommandTargetHelper commandTargetHelper;
		/// <summary>
		/// Chooses what the Help button shows; set true when any of the four buttons loses focus
		/// and false when focus leaves the document host, and starts false.
		/// </summary>
		private bool shouldOpenLocalHelp;

	    /// <summary>
	    /// Window to reactivate on Dispose, with its document if it is a document window; cleared
	    /// after use.
	    /// </summary>
	    private IWindow prevActiveWindow;

		public DocumentDialog(IDocument document, IWindow prevActiveWindow)
		{
			LayoutInfo = Common.Utils.LayoutInfo.Common | 
				Common.Utils.LayoutInfo.BottomLine;
			InitializeComponent();
			
			InitializeStrings();
		
			this.document = document;
			// Dispose sets this back to null, so the document's window link lasts only as long as
			// the dialog.
			document.Window = this;

			documentHostControl = new DocumentHostControl();
			documentHostControl.TabStop = true;
			documentHostControl.Dock = DockStyle.Fill;
			documentHostControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			documentHostControl.Location = new Point(0, 0);
			documentHostControl.Size = new Size(640, 463);
			documentHostControl.IsModal = true;
			documentHostControl.Initialize(document);
			Controls.Add(documentHostControl);

			// These services outlive the dialog, so Dispose must remove both handlers or they
			// would keep calling into a disposed form.
			ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);
			ServiceManager.Documents.DocumentChanged += new DocumentEventHandler(Documents_DocumentChanged);

			commandTargetHelper = new Common.CommandTargetHelper();
			// The helper ends every command chain and receives the shell's standard document
			// command handlers.
			Shell.RegisterDocumentCommandHandlers(commandTargetHelper);
			
			// All four buttons share one LostFocus handler that only sets shouldOpenLocalHelp.
			this.btReset.LostFocus += new EventHandler(btReset_LostFocus);
			this.btOK.LostFocus += new EventHandler(btReset_LostFocus);
			this.btCancel.LostFocus += new EventHandler(btReset_LostFocus);
			this.btHelp.LostFocus += new EventHandler(btReset_LostFocus);
			this.documentHostControl.Leave += new EventHandler(documentHostControl_Leave);

		    this.prevActiveWindow = prevActiveWindow;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// Each visibility change moves keyboard focus into the document area instead of a
			// button.
			documentHostControl.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			    // Reactivation happens before the document is unbound, so the shell never treats a
			    // closed dialog as current.
			    if (prevActiveWindow != null)
			    {
			        ServiceManager.Windows.ActiveWindow = prevActiveWindow;

			        var docWindow = prevActiveWindow as IDocumentWindow;
			        if(docWindow != null)
			            ServiceManager.Documents.ActiveDocument = docWindow.Document;

			        prevActiveWindow = null;
			    }

			    document.Window = null;
				// A new delegate over the same target and method equals the subscribed one, so
				// this removes the original handler.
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
			base.OnLoad (e);

			// Call this method to process modified files outside of 
			// events that can cause error in cases when the message box is shown in the window 
			OnDocumentStateChanged();
			
			// Done after loading so that this dialog and its document become the shell's current
			// window and document.
			ServiceManager.Windows.ActiveWindow = this;
			ServiceManager.Documents.ActiveDocument = document;
		}
				
		protected override void OnClosing(CancelEventArgs e)
		{	
			// A modified document is saved on close by default; the prompt below can clear this.
			bool save = document.Modified;

			// Closing through OK already means "keep the changes", so only other closes of a
			// modified document prompt.
			if (save && (DialogResult != DialogResult.OK))
			{
				// The result is an index into the button array: 0 Yes, 1 No, 2 Cancel.
				switch (ServiceManager.Messages.ShowCustomMessage(null, 
					string.Format(CultureInfo.CurrentCulture, ShellSR.DocumentModification, Document.Name),
					ServiceManager.Messages.DefaultCaption,
					new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton},
					0,
					2,
					System.Windows.Forms.MessageBoxIcon.Question
					))
				{
					case 0:
						// Yes keeps save true and marks the dialog as accepted.
						DialogResult = DialogResult.OK;
						break;
					case 1:
						save = false;
						break;
					case 2:
						save = false;
						// Cancel stops the close and leaves the edits in place.
						e.Cancel = true;
						break;
				}
			}

			// Example: modified and closed by OK saves; modified and answered No closes without
			// saving.
			if (!e.Cancel && save)
			{
				try
				{
					ServiceManager.Documents.SaveDocument(document, save ? SaveOptions.SaveChanges : SaveOptions.DontRequestToSaveChanges, null);
				}
				catch (DbException ex)
				{
					ServiceManager.HandleException(this, ex);
					e.Cancel = true;
				}
			}

			// Closing handlers raised here may also cancel, so e.Cancel is checked again
			// afterwards.
			base.OnClosing(e);
			
			// Posted rather than run inline so the document closes after this closing handler
			// returns; saving was settled above, so no further prompt is wanted.
			if (!e.Cancel)
				ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(delegate() { ServiceManager.Documents.CloseDocument(document, SaveOptions.DontRequestToSaveChanges); }), null);
		}

		protected override void OnHelpRequested(HelpEventArgs e)
		{		
			// With focus inside the document, help goes through the F1Help command; elsewhere the
			// dialog's own keyword is used.
			if (documentHostControl.ContainsFocus)
				ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
			else
				ServiceManager.Help.ShowHelpFromF1Keyword(Common.CommonHelpKeywords.DocumentDialog);

			e.Handled = true;
		}

		#region Initialization
		/// <summary>
		/// Reset and OK start disabled and are enabled later by document-change and undo handling;
		/// the texts set here are replaced by InitializeStrings.
		/// </summary>
		private void InitializeComponent()
		{
			this.btReset = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btOK = new DevExpress.XtraEditors.SimpleButton();
			this.btHelp = new DevExpress.XtraEditors.SimpleButton();
            this.bottomLine = new Devart.Shell.Controls.LineControl();
			this.SuspendLayout();
			// 
			// bottomLine
			// 
			this.bottomLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.bottomLine.Location = new System.Drawing.Point(0, 473);
			this.bottomLine.Name = "bottomLine";
			this.bottomLine.Size = new System.Drawing.Size(640, 2);
			this.bottomLine.TabIndex = 100;
			// 
			// btReset
			// 
			this.btReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btReset.AutoSize = true;
			this.btReset.Enabled = false;
			this.btReset.Location = new System.Drawing.Point(10, 485);
			this.btReset.Name = "btReset";
			this.btReset.Size = new System.Drawing.Size(80, 25);
			this.btReset.TabIndex = 101;
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			this.btReset.Text = "Reset";
			// 
			// btOK
			// 
			this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(395, 485);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 25);
			this.btOK.TabIndex = 102;
			this.btOK.Text = "OK";
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(475, 485);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 103;
			this.btCancel.Text = "Cancel";
			// 
			// btHelp
			// 
			this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btHelp.Location = new System.Drawing.Point(555, 485);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(75, 25);
			this.btHelp.TabIndex = 104;
			this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
			this.btHelp.Text = "Help";
			// 
			// DocumentDialog
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(640, 520);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btReset,
																		  this.btOK,
																		  this.btCancel,
																		  this.btHelp,
																		  this.bottomLine});
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 280);
			this.Name = "DocumentEditorForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Must run after InitializeComponent, since it overwrites the button texts with resource
		/// strings.
		/// </summary>
		private void InitializeStrings()
		{
			btReset.Text = ShellRes.DocumentDialog_btReset_Text;
			btOK.Text = ShellRes.DocumentDialog_btOK_Text;
			btCancel.Text = ShellRes.DocumentDialog_btCancel_Text;
			btHelp.Text = ShellRes.DocumentDialog_btHelp_Text;
		}
		#endregion //Initialization
		#region IDocumentWindow Members

		public IDocument Document
		{
			get
			{
				return document;
			}
		}

		public IDocumentView ActiveView
		{
			get
			{
				// Null after Dispose has released the host control.
				return documentHostControl == null ? null : documentHostControl.ActiveView;
			}
			set
			{
				if (documentHostControl.ActiveView != value)
				{
					// A view that is hidden or has no control yet is opened by the document before
					// it is shown.
					if ((value != null) && (!value.Visible || (value.Control == null)))
						document.OpenView(value);
					documentHostControl.ActiveView = value;
				}
			}
		}

		public IHierarchy Hierarchy
		{
			get
			{
				return document.Hierarchy;
			}
		}

        public INode Item
        {
            get { return document.Item; }
        }

		public void OpenView(IDocumentView view)
		{
			documentHostControl.OpenView(view);
		}

		public void CloseView(IDocumentView view)
		{
			documentHostControl.CloseView(view);
		}

		public void SwapViews()
		{
			// The dialog offers no swapping of main and sub view and always throws.
			throw new NotSupportedException();
		}

		public void OnDocumentStateChanged()
		{
			// Example: a modified document gets "*" appended to its short caption before it
			// becomes the title.
			string s = MiscUtils.GetShortCaption(document.Name, this);

			if (document.Modified)
				s += "*";
			
			Text = FileUtils.DuplicateMnemonicChar(s);
		}

		public void OnDocumentClosed()
		{
		}

		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		public object SelectedObject
		{
			get
			{
				// Null when nothing is selected, otherwise the first selected object.
				return ((selectedObjects != null) && (selectedObjects.Count > 0)) ? selectedObjects[0] : null;
			}
			set
			{
				// false stores one object; the SelectedObjects setter passes true to store a
				// collection.
				this.SetSelectedObjects(value, false);
			}
		}

		public ICollection SelectedObjects
		{
			get { return this.selectedObjects; }
			set { this.SetSelectedObjects(value, true); }
		}

		public IHelpContext HelpContext
		{
			get
			{
				return helpContext;
			}
			set
			{
				helpContext = value;
			}
		}

		public void ShowNoActivate() { }

		public new bool Close()
		{
			base.Close();
			// A modal dialog counts as closed when it has a DialogResult; a modeless one counts as
			// closed once disposed.
			return Modal ? DialogResult != DialogResult.None : IsDisposed;
		}

		#endregion //IDocumentWindow Members

		#region ISelectedObjectsContainer Members
		private void SetSelectedObjects(object selection, bool addAsCollection)
		{
			// The property browser, if the service exists, is refreshed after each selection
			// change.
			MiscUtils.SetSelectedObjects(ref selectedObjects, selection, addAsCollection);
			IPropertyBrowserService browser = ServiceManager.TryGetService<IPropertyBrowserService>(this);
			if (browser != null)
				browser.UpdateSelectedObject(false);
		}
		#endregion //ISelectedObjectsContainer Members

		#region IWindow Members

		bool IWindow.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}
		void IWindow.Activate()
		{
			this.Activate();
		}
		#endregion //IWindow Members

		#region ICommandTarget Members
		/// <summary>
		/// Order is the document, then the active view's control, then the helper; only objects
		/// implementing ICommandTarget are added, and the helper is always last.
		/// </summary>
		private IList<ICommandTarget> GetCommandTargetChain()
		{
			List<ICommandTarget> commandTargets = new List<ICommandTarget>();
			ICommandTarget commandTarget = document as ICommandTarget;
			if (commandTarget != null)
				commandTargets.Add(commandTarget);

			if(ActiveView != null)
			{
				commandTarget = ActiveView.Control as ICommandTarget;
				if(commandTarget != null)
					commandTargets.Add(commandTarget);
			}
			
			commandTargets.Add(commandTargetHelper);
			return commandTargets;
		}

		public string ShortcutContext
		{
			get 
			{ 
				ICommandTarget commandTarget = ActiveView != null ? ActiveView.Control as ICommandTarget : null;
				// Empty when there is no active view or its control is not a command target.
				return commandTarget == null ? string.Empty : commandTarget.ShortcutContext; 
			}
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			// Always throws; handlers are registered on the helper in the constructor instead.
			throw new System.InvalidOperationException();
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{  
			return ServiceManager.Commands.UpdateCommand(command, instance, GetCommandTargetChain()); 
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{  
			IList<ICommandTarget> commandTargets = GetCommandTargetChain();
			CommandStatus result = ServiceManager.Commands.InvokeCommand(command, instance, commandTargets);

			// An Undo routed through the dialog may use up the undo history, so Reset's state is
			// recomputed right after it.
			if (command.Name == "Undo" && command.Group == "Standard")
			{
				CommandStatus updateStatus = ServiceManager.Commands.UpdateCommand(command, instance, commandTargets);
				btReset.Enabled = (updateStatus == CommandStatus.Enabled) && command.Enabled;
			}

			return result;
		}
		#endregion //ICommandTarget Members
		#region Private methods

		/// <summary>
		/// True only when Undo exists, the chain reports it Enabled and the command itself is
		/// enabled.
		/// </summary>
		private bool CanReset()
		{
			ICommand undoCommand = ServiceManager.Commands.FindCommand("Undo", "Standard");
			return undoCommand != null && 
				(ServiceManager.Commands.UpdateCommand(undoCommand, null, GetCommandTargetChain()) == CommandStatus.Enabled) 
				&& undoCommand.Enabled;
		}

		#endregion // Private methods
		#region Event Handlers
		private void Documents_DocumentChanged(IDocument document)
		{
			// The event fires for every document in the shell, so others are ignored.
			if (document == this.document)
			{
				// Reset follows the document's undo ability and OK follows its modified state.
				btReset.Enabled = document.CanUndo;
				btOK.Enabled = document.Modified;
			}
		}

		private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView view, IDocumentView oldView)
		{
			// Fires for any window; only changes in this document's window refresh Reset.
			if (window == this.Document.Window)
				btReset.Enabled = CanReset();
		}

		private void btReset_Click(object sender, EventArgs e)
		{
			ICommand undoCommand = ServiceManager.Commands.FindCommand("Undo", "Standard");
			
			if (undoCommand != null)
				ServiceManager.Commands.InvokeCommand(undoCommand, null, GetCommandTargetChain());

			// Undo can return the document to unmodified, so both buttons are recomputed.
			btOK.Enabled = document.Modified;
			btReset.Enabled = CanReset();
		}

		private void btHelp_Click(object sender, EventArgs e)
		{		
			// Local help after focus left another button; otherwise the F1Help command, which runs
			// when focus left the document for this button.
			if (shouldOpenLocalHelp)
				ServiceManager.Help.ShowHelpFromF1Keyword(Common.CommonHelpKeywords.DocumentDialog);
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
		#endregion // Event Handlers
	}
	#endregion //DocumentDialog class
}
