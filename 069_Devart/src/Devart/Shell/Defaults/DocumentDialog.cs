/*
 * Modal dialog that shows a document's views in a view panel above Reset, OK and Cancel buttons,
 * and serves as the document's window, command target and selection holder. A preview-capable
 * document gets this dialog as its window, and its views load only when its Initialized event
 * fires; any other document's views load in the constructor. Commands go through GetCommandTargets
 * to the document, the active view's control and a helper holding the built-in commands. Reset
 * runs the Standard Undo command and then re-evaluates both buttons. On closing, unsaved changes
 * may trigger a save prompt and a save, and the document is then closed through the document
 * service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell.Defaults
{
	internal sealed class DocumentDialog : SizeableDialog, IDocumentWindow, ISelectedObjectsContainer, IDocumentDialog, IStandaloneWindow, ICommandTarget, IWaitable
	{
		private SimpleButton btReset;
		private SimpleButton btOK;
		private SimpleButton btCancel;
		private DocumentViewPanel pnViews;
		/// <summary>
		/// True only while OnClosing runs; during that span Close returns false instead of calling
		/// base.Close again.
		/// </summary>
		private bool _processingClose;
		/// <summary>
		/// Null until a selection is first set; CollectionUtils.SetSelectedObjects fills it through
		/// SetSelectedObjectsInternal.
		/// </summary>
		private ArrayList selectedObjects;
		private CommandTargetHelper commandHelper;
		private TableLayoutPanel tlpButtons;
		private TableLayoutPanel tlpContent;
		private XtraUserControl pnDocumentHost;
		private IDocumentViewProvider _viewProvider;
		/// <summary>
		/// Non-null while a wait overlay is shown; IsWaiting reads only this field.
		/// </summary>
		private WaitOverlayControlHandle _waitHandle;
		private readonly IDocument _document;

		public DocumentDialog(IDocument document)
		{
			LayoutInfo = LayoutInfo.Location | LayoutInfo.Size | LayoutInfo.State;
			InitializeComponent ();
			LocalizeComponent ();

			_document = document;
			// A preview-capable document gets this window, and its views are loaded later in
			// OnPreviewDocumentInitialized rather than here.
			IPreviewCapableDocument previewDoc = Document as IPreviewCapableDocument;
			if ( null != previewDoc )
			{
				previewDoc.Window = this;
				previewDoc.Initialized += this.OnPreviewDocumentInitialized;
			}

			// Hard cast: a document that does not implement IDocumentViewProvider makes
			// construction throw InvalidCastException; Views reads through this field.
			_viewProvider = (IDocumentViewProvider)Document;

			tlpContent.SuspendLayout();
			pnDocumentHost.SuspendLayout();
			SuspendLayout();
			// 
			// pnViews
			// 
			pnViews = new DocumentViewPanel();
			pnViews.TabStop = true;
			pnViews.Dock = System.Windows.Forms.DockStyle.Fill;
			pnViews.Location = new System.Drawing.Point(0, 0);
			pnViews.Size = new System.Drawing.Size(1008, 663);
			pnViews.ActiveDirectLink = true;

			pnDocumentHost.Controls.Add (pnViews);
			pnDocumentHost.ResumeLayout (false);
			tlpContent.ResumeLayout(false);
			tlpContent.PerformLayout();
			ResumeLayout(false);

			// Initialize helpers
			commandHelper = new CommandTargetHelper();
			Shell.RegisterBuiltinCommands ( commandHelper );

			// OK starts enabled only if the document already has unsaved changes; btReset_Click
			// re-evaluates it after each undo.
			btOK.Enabled = document.Modified;
			pnViews.ActiveDocumentViewChanged += DocumentWindow_ActiveViewChanged;
			// Non-preview documents are ready now, so their views load immediately.
			if ( null == previewDoc )
				pnViews.SetDocument(Document);

		}
	
		#region IDocumentWindow Members

		private event DocumentWindowEventHandler _activeViewChanged;

		public event DocumentWindowEventHandler ActiveViewChanged
		{
			add { _activeViewChanged += value; }
			remove { _activeViewChanged -= value; }
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Removes both handlers and clears the document's Window, so the document no
				// longer calls back into this disposed dialog.
				IPreviewCapableDocument previewDocument = Document as IPreviewCapableDocument;
				if ( null != previewDocument )
				{
					previewDocument.PropertyChanged -= OnTitleReceived;
					previewDocument.Initialized -= this.OnPreviewDocumentInitialized;
					previewDocument.Window = null;
				}

				if ( null != pnViews )
				{
					pnViews.Dispose();
					pnViews = null;
				}
			}
			base.Dispose(disposing);
		}

		protected override async void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Activation and the caption refresh wait 100 ms after the base load handling.
			await Task.Delay(100);

			if ( null != Document as IDocumentInteraction)
				((IDocumentInteraction)Document).OnActivate();
			InvalidateCaption();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			_processingClose = true;
			try
			{
				bool modified = Document.Modified;
				// The prompt appears only when changes exist and the dialog is not closing with
				// OK; closing with OK skips it and goes straight to saving.
				if ( modified && DialogResult != DialogResult.OK )
				{
					MessageResult result = ServiceManager.Messages.
						ShowMessage(ServiceManager.MainWindow, 
						String.Format(System.Globalization.CultureInfo.CurrentCulture, 
						ShellSR.DocumentModification, this.Document.Name),
						ServiceManager.Messages.DefaultCaption, 
						new string[] {
										 GlossaryRes.YesButton, 
										 GlossaryRes.NoButton,
										 GlossaryRes.CancelButton},
						MessageResult.Yes, MessageResult.Cancel, MessageIcon.Question);
					
					// Yes keeps modified true and sets the result to OK, so the save below runs.
					// No skips the save. Cancel skips the save and keeps the dialog open. Any
					// other result leaves modified true, so the save still runs.
					switch ( result )
					{
						case MessageResult.Yes:
							DialogResult = DialogResult.OK;
							break;
						case MessageResult.No:
							modified = false;
							break;
						case MessageResult.Cancel:
							modified = false;
							e.Cancel = true;
							break;
						default:
							break;
					}
				}

				if ( !e.Cancel )
				{
					if ( modified )
					{
						try
						{
							// Modified is true at this point, so SaveOptions.AskChangeFileName is
							// the option passed.
							ServiceManager.Documents.SaveDocument ( Document, modified ? SaveOptions.AskChangeFileName : SaveOptions.OnlyNonEmptyFile, null );
						}
						catch ( System.Data.Common.DbException exception )
						{
							// Only database exceptions are caught here: they are reported and the
							// close is cancelled. Other exceptions leave OnClosing, and the
							// finally block still clears the flag.
							ServiceManager.HandleException ( this, exception );
							e.Cancel = true;
						}
					}
				}

				base.OnClosing(e);

				// Runs only if neither the prompt, the save nor the base handlers cancelled the
				// close.
				if ( !e.Cancel )
					DispatcherExtensions.InvokeIfRequired ( ServiceManager.SyncInvoke, (Action)delegate { ServiceManager.Documents.CloseDocument ( Document, SaveOptions.OnlyNonEmptyFile ); }, true );
			}
			finally
			{
				// Cleared even when saving throws, so later Close calls are not blocked.
				_processingClose = false;
			}
		}

		/// <summary>
		/// Runs when a preview document finishes initializing. It subscribes caption refreshes to
		/// the document's property changes and then loads its views. For split-layout documents it
		/// also shows the active view explicitly.
		/// </summary>
		void OnPreviewDocumentInitialized(object sender, EventArgs e)
		{
			IPreviewCapableDocument previewDocument = Document as IPreviewCapableDocument;
			if ( null != previewDocument )
				previewDocument.PropertyChanged += OnTitleReceived;
			pnViews.SetDocument(Document);
			if ( Document is ISupportSplittedLayout)
				pnViews.ShowDocumentView(pnViews.ActiveView);
		}

		#endregion

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// F1 inside the views is routed to the Standard F1Help command; F1 elsewhere shows the
			// dialog's own help keyword.
			if(pnViews.ContainsFocus)
			{
				// forward to the standard 'F1Help' command
				ServiceManager.Commands.InvokeCommand("F1Help", "Standard", null);
			}
			else
			{
				ServiceManager.Help.ShowHelpFromF1Keyword(CommonHelpKeywords.DocumentDialog);
			}
			hevent.Handled = true;
		}

		#region IDocumentDialog Members

		public IDocument Document
		{
			get { return _document; }
		}

		public IDocumentView ActiveView
		{
			get 
			{
				// Returns null once Dispose has released the panel.
				return null == pnViews ? null : pnViews.ActiveView;
			}
			set 
			{
				if ( pnViews.ActiveView != value )
				{
					if ( null != value )
					{
						// A view that is hidden or has no control yet is first opened through the
						// document's window, without activation, and then made active.
						if ( !value.Visible || null == value.Control )
							Document.Window.OpenView ( value, false );
					}
					pnViews.ActiveView = value;
				}
			}
		}

		public IDocumentViewCollection Views
		{
			get { return _viewProvider.Views; }
		}

		#endregion

		#region IWaitable Members

		public void BeginWait()
		{
			// The overlay covers only the document host, so the button row stays uncovered.
			_waitHandle = WaitOverlayControl.Show(pnDocumentHost, 300);
		}

		public void EndWait()
		{
			WaitOverlayControl.Close(ref _waitHandle);
		}

		public bool IsWaiting
		{
			get { return null != _waitHandle; }
		}

		#endregion

		#region IMultiViewCapableWindow Members

		public void OpenView ( string viewTypeName, bool setActive )
		{
			// A view type name with no matching view is ignored.
			IDocumentView view = Views.Find ( viewTypeName );
			if ( null != view )
				OpenView ( view, setActive );
		}

		public void CloseView ( string viewTypeName )
		{
			IDocumentView view = Views.Find ( viewTypeName );
			if ( null != view )
				CloseView ( view );
		}

		public void OpenView ( IDocumentView view, bool setActive )
		{
			pnViews.ShowDocumentView ( view );
			if ( setActive )
				ActiveView = view;
		}

		public void CloseView ( IDocumentView view )
		{
			pnViews.CloseView ( view );
		}

		public void SwapViews()
		{
			// This dialog cannot swap views; every call throws NotSupportedException.
			throw new NotSupportedException();
		}

		#endregion

		#region IStandaloneWindow Members

		DialogResult IStandaloneWindow.ShowDialog()
		{
			return base.ShowDialog();
		}

		DialogResult IStandaloneWindow.ShowDialog(IWin32Window parent)
		{
			return base.ShowDialog(parent);
		}

		event EventHandler IStandaloneWindow.Closed
		{
			add { Closed += value; }
			remove { Closed -= value; }
		}

		#endregion

		#region IWindow Members

		bool IWindow.Visible
		{
			get { return Visible;  }
		}

		void IWindow.Show()
		{
			Show();
		}

		#endregion

		#region IDocumentWindow Members

		public void InvalidateCaption()
		{
			// Example: if GetShortCaption returns "Query1" and the document is modified, the text
			// passed to FileUtils.DuplicateMnemonicChar is "Query1*".
			string caption = MiscUtils.GetShortCaption(Document.Name, this);
			if ( Document.Modified )
				caption += "*";
			Text = FileUtils.DuplicateMnemonicChar(caption);
		}

		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		#endregion

		#region ISelectedObjectsContainer Members

		public object SelectedObject
		{
			get 
			{ 
				// Returns the first selected element, or null when no selection is set or it is
				// empty.
				if ( null != selectedObjects && selectedObjects.Count > 0 )
					return selectedObjects[0];
				return null; 
			}
			set
			{
				SetSelectedObjectsInternal ( value, false );
			}
		}

		public ICollection SelectedObjects
		{
			get { return selectedObjects; }
			set
			{
				SetSelectedObjectsInternal ( value, true );
			}
		}

		#endregion
		#region IHelpContextProvider Members

		IHelpContext _helpContext;

		public IHelpContext HelpContext
		{
			get { return _helpContext; }
			set { _helpContext = value; }
		}

		#endregion
		#region IStandaloneWindow Members

		/// <summary>
		/// Does nothing for this dialog.
		/// </summary>
		public void ShowNoActivate()
		{
		}

		public bool Close()
		{
			// Returns false without closing while OnClosing runs; otherwise it closes the dialog
			// and returns true.
			if ( _processingClose )
				return false;

			base.Close ( );
			return true;
		}

		#endregion

		#region ICommandTarget Members

		public string ShortcutContext
		{
			get
			{
				if ( pnViews != null )
				{
					ICommandTarget cmdTarget = pnViews.ActiveView as ICommandTarget;
					if ( null != cmdTarget )
						return cmdTarget.ShortcutContext;
				}
				// Empty when the panel is gone, there is no active view, or the active view is not
				// a command target.
				return String.Empty;
			}
		}

		public bool Modified
		{
			get { return Document.Modified; }
		}

		public IWin32Window Window
		{
			get { return this; }
		}

		public void AddShortcut ( string group, string commandName, CommandHandler releaseHandler, CommandHandler pushHandler )
		{
			// Shortcuts cannot be registered on this dialog; any call throws.
			throw new InvalidOperationException ();
		}

		public CommandStatus UpdateCommand ( ICommand command, object arg )
		{			
			return ServiceManager.Commands.UpdateCommand(command, arg, GetCommandTargets());
		}

		public CommandStatus InvokeCommand ( ICommand command, object arg )
		{
			IList<ICommandTarget> targets = GetCommandTargets();
			CommandStatus commandResult = ServiceManager.Commands.InvokeCommand(command, arg, targets);

			// special case for enabling undo button
			if(command.Name == "Undo" && command.Group == "Standard")
			{
				CommandStatus updateResult = ServiceManager.Commands.UpdateCommand(command, arg, targets);
				btReset.Enabled = (CommandStatus.Success == updateResult && command.Enabled);
			}

			return commandResult;
		}

		#endregion

		#region Helpers

		private void SetSelectedObjectsInternal ( object selected, bool isCollection )
		{
			CollectionUtils.SetSelectedObjects ( ref selectedObjects, selected, isCollection );
		}

		private IList<ICommandTarget> GetCommandTargets()
		{
			// Targets are added in this order: the document, then the active view's control, then
			// commandHelper. commandHelper is always added, so the list always has at least one
			// entry.
			List<ICommandTarget> targets = new List<ICommandTarget>();
			ICommandTarget cmdTarget = Document as ICommandTarget;
			if ( null != cmdTarget )
				targets.Add(cmdTarget);
			if ( pnViews != null && pnViews.ActiveView != null )
			{
				cmdTarget = pnViews.ActiveView.Control as ICommandTarget;
				if ( null != cmdTarget )
					targets.Add(cmdTarget);
			}
			targets.Add(commandHelper);

			return targets;
		}

		#endregion

		/// <summary>
		/// Uses the same test as InvokeCommand: Undo must exist, update with Success and be
		/// enabled. A missing command disables Reset.
		/// </summary>
		bool btResetEnabled()
		{
			ICommand command = ServiceManager.Commands.FindCommand("Undo", "Standard");
			return command != null && ServiceManager.Commands.UpdateCommand(command, null, GetCommandTargets()) == CommandStatus.Success && command.Enabled;
		}

		void OnTitleReceived(object sender, PropertyChangedEventArgs e)
		{
			InvalidateCaption();
		}

		#region CUI stuff
		/// <summary>
		/// Builds a two-row table. The document host fills the top row, and an auto-sized button
		/// row below holds Reset on the left and OK then Cancel on the right. OK and Cancel are the
		/// accept and cancel buttons, and Reset and OK start disabled.
		/// </summary>
		private void InitializeComponent()
		{
			btReset = new DevExpress.XtraEditors.SimpleButton();
			btCancel = new DevExpress.XtraEditors.SimpleButton();
			btOK = new DevExpress.XtraEditors.SimpleButton();
			tlpButtons = new TableLayoutPanel();
			tlpContent = new TableLayoutPanel();
			pnDocumentHost = new XtraUserControl();
			tlpButtons.SuspendLayout();
			tlpContent.SuspendLayout();
			SuspendLayout();
			// 
			// btReset
			// 
			this.btReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btReset.Enabled = false;
			this.btReset.Location = new System.Drawing.Point(8, 8);
			this.btReset.Margin = new System.Windows.Forms.Padding(0);
			this.btReset.Name = "btReset";
			this.btReset.Size = new System.Drawing.Size(80, 25);
			this.btReset.TabIndex = 0x65;
			this.btReset.Text = "Reset";
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(925, 8);
			this.btCancel.Margin = new System.Windows.Forms.Padding(0);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 0x67;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(842, 8);
			this.btOK.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 25);
			this.btOK.TabIndex = 0x66;
			this.btOK.Text = "OK";
			// 
			// tlpButtons
			// 
			tlpButtons.AutoSize = true;
			tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpButtons.ColumnCount = 3;
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.Controls.Add(this.btReset, 0, 0);
			tlpButtons.Controls.Add(this.btCancel, 2, 0);
			tlpButtons.Controls.Add(this.btOK, 1, 0);
			tlpButtons.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpButtons.Location = new System.Drawing.Point(0, 679);
			tlpButtons.Margin = new System.Windows.Forms.Padding(0);
			tlpButtons.Name = "tlpButtons";
			tlpButtons.Padding = new System.Windows.Forms.Padding(8, 8, 8, 0);
			tlpButtons.RowCount = 1;
			tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			tlpButtons.Size = new System.Drawing.Size(1008, 33);
			tlpButtons.TabIndex = 0x68;
			// 
			// tlpContent
			// 
			this.tlpContent.ColumnCount = 1;
			this.tlpContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			this.tlpContent.Controls.Add(this.tlpButtons, 0, 1);
			this.tlpContent.Controls.Add(this.pnDocumentHost, 0, 0);
			this.tlpContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpContent.Location = new System.Drawing.Point(0, 0);
			this.tlpContent.Name = "tlpContent";
			this.tlpContent.RowCount = 2;
			this.tlpContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			this.tlpContent.RowStyles.Add(new RowStyle());
			this.tlpContent.Size = new System.Drawing.Size(1008, 712);
			this.tlpContent.TabIndex = 0x69;
			// 
			// pnDocumentHost
			// 
			this.pnDocumentHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnDocumentHost.Location = new System.Drawing.Point(0, 0);
			this.pnDocumentHost.Margin = new System.Windows.Forms.Padding(0);
			this.pnDocumentHost.Name = "pnDocumentHost";
			this.pnDocumentHost.Size = new System.Drawing.Size(1008, 679);
			this.pnDocumentHost.TabIndex = 0x69;
			// 
			// DocumentDialog
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(1008, 720);
			this.Controls.Add(this.tlpContent);
			this.MinimumSize = new Size(400, 280);
			this.Name = "DocumentDialog";
			this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
			tlpButtons.ResumeLayout(false);
			tlpContent.ResumeLayout(false);
			tlpContent.PerformLayout();
			ResumeLayout(false);

		}

		/// <summary>
		/// Overwrites the fixed button texts set in InitializeComponent with resource strings, so
		/// it must run after InitializeComponent.
		/// </summary>
		private void LocalizeComponent()
		{
			btReset.Text = ShellRes.DocumentDialog_btReset_Text;
			btOK.Text = ShellRes.DocumentDialog_btOK_Text;
			btCancel.Text = ShellRes.DocumentDialog_btCancel_Text;
		}
		#endregion

		private void btReset_Click(object sender, EventArgs e)
		{
			// Reset runs Undo on the same targets as other commands. Afterwards OK shows whether
			// changes remain and Reset whether Undo is still available.
			ICommand command = ServiceManager.Commands.FindCommand("Undo", "Standard");
			if ( null != command )
				ServiceManager.Commands.InvokeCommand(command, null, GetCommandTargets());
			btOK.Enabled = Document.Modified;
			btReset.Enabled = btResetEnabled();
		}

		/// <summary>
		/// The active view's control is one of the command targets, so Reset's state is recomputed
		/// before the change is passed on to ActiveViewChanged subscribers.
		/// </summary>
		private void DocumentWindow_ActiveViewChanged(IDocumentWindow sender, IDocumentView oldView, IDocumentView newView)
		{
			btReset.Enabled = btResetEnabled();
			_activeViewChanged?.Invoke(sender, oldView, newView);
		}
	}
}
