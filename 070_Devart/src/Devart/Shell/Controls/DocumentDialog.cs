/*
 * Hosts one document in a resizable dialog with OK, Cancel and Reset buttons around a
 * DocumentViewManager that shows the document's views. The constructor binds the document to this
 * window and subscribes to window and document service events. Dispose reverses both and restores
 * the previously active window. Commands are routed over a target list built from the document,
 * the active view's control and a local CommandTargetHelper, and Reset is an Undo invocation over
 * that same list. Closing offers to save a modified document, saves it, and then defers the actual
 * CloseDocument call until the closing event has finished.
 */
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using System.Data.Common;
using DevExpress.XtraEditors;
using System.Globalization;

namespace Devart.Shell.Controls
{
	 internal sealed class DocumentDialog: SizeableDialog, IDocumentWindow, IWindow, IDisposable, ISelectedObjectsContainer, ICommandTarget
	{
		private SimpleButton btReset;
		private SimpleButton btOK;
		private SimpleButton btCancel;
		private DocumentViewManager _docManager;
		private Devart.Shell.Controls.LineControl bottomLine;
		private IDocument _document;
		private IHelpContext _helpContext;
		/// <summary>
		/// Starts null; SelectedObject returns null for both a null and an empty list.
		/// </summary>
		private ArrayList _selection;
		private CommandTargetHelper targetHelper;
		/// <summary>
		/// Window to make active again when the dialog is disposed; it is set to null there so the
		/// restore happens only once.
		/// </summary>
		private IWindow _lastActiveWindow;

		public DocumentDialog(IDocument document, IWindow lastActiveDocument)
		{
			LayoutInfo = LayoutInfo.CustomPaint | LayoutInfo.NCPaint;

			InitializeComponent();
			InitializeControls();

			_document = document;
			// Binds the document to this dialog; Dispose sets it back to null.
			document.Window = this;

			_docManager = new DocumentViewManager();
			_docManager.TabStop = true;
			_docManager.Dock = DockStyle.Fill;
			_docManager.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_docManager.Location = new System.Drawing.Point(0, 0);
			_docManager.Size = new System.Drawing.Size(1008, 663);
			_docManager.Sdi = true;
			_docManager.InitDocument(document);
			this.Controls.Add(_docManager);

			// These subscriptions keep the OK and Reset buttons in step with the document. Dispose
			// removes them, or the services would keep calling into a disposed dialog.
			ServiceManager.Windows.WindowActiveViewChanged += ActiveViewChanged;
			ServiceManager.Documents.DocumentChanged += DocumentChanged;

			targetHelper = new CommandTargetHelper();
			Shell.RegisterCommands(targetHelper);

			// OK starts enabled only if the document already has unsaved changes.
			btOK.Enabled = document.Modified;

			_lastActiveWindow = lastActiveDocument;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Moves keyboard focus into the view manager on every visibility change, so keys reach
			// the document views.
			_docManager.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Hands activation back to the window that was active before the dialog. If that
				// window is a document window, its document also becomes the active document
				// again.
				if (_lastActiveWindow != null)
				{
					ServiceManager.Windows.ActiveWindow = _lastActiveWindow;
					var window = _lastActiveWindow as IDocumentWindow;
					if (window != null)
						ServiceManager.Documents.ActiveDocument = window.Document;

					_lastActiveWindow = null;
				}

				_document.Window = null;

				ServiceManager.Windows.WindowActiveViewChanged -= ActiveViewChanged;
				ServiceManager.Documents.DocumentChanged -= DocumentChanged;
				if (_docManager != null)
				{
					_docManager.Dispose();
					_docManager = null;
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			// Refreshes the caption, then registers this dialog and its document as the active
			// window and document.
			OnDocumentStateChanged();
			ServiceManager.Windows.ActiveWindow = this;
			ServiceManager.Documents.ActiveDocument = _document;
		}

		protected override void OnClosing( CancelEventArgs e )
		{
			// A modified document closed any way other than OK prompts Yes/No/Cancel. A modified
			// document closed with OK is saved without asking.
			bool save = _document.Modified;
			if ( save && this.DialogResult != DialogResult.OK )
			{
				switch ( ServiceManager.Messages.ShowMessage( ServiceManager.MainWindow,
					string.Format( CultureInfo.CurrentCulture, ShellSR.DocumentModification, this.Document.Name ),
					ServiceManager.Messages.DefaultCaption,
					new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton },
					0, 2, MessageIcon.Question ) )
				{
					// Yes keeps save true and marks the result as OK. No closes without saving.
					// Cancel stops the close.
					case 0:
						this.DialogResult = DialogResult.OK;
						break;
					case 1:
						save = false;
						break;
					case 2:
						save = false;
						e.Cancel = true;
						break;
				}
			}
			// For example, if the user presses Cancel on a modified document and picks No, save is
			// false, nothing is saved, and the deferred close discards the changes.
			if ( !e.Cancel && save )
			{
				try
				{
					ServiceManager.Documents.SaveDocument( _document, save ? SaveOptions.SaveAs : SaveOptions.SaveNoChanges, null );
				}
				catch ( DbException exception )
				{
					// A database error during saving is reported, and the dialog stays open so the
					// user can retry or discard.
					ServiceManager.HandleException( this, exception );
					e.Cancel = true;
				}
			}

			base.OnClosing(e);

			if (!e.Cancel)
			{
				// Closing the document is queued through SyncInvoke, so it runs after this closing
				// event and the base handlers have completed.
				ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(OnClosingDeferred), null);
			}
		}

		private void OnClosingDeferred()
		{
			// Runs with SaveNoChanges because any save has already happened, or been declined, in
			// OnClosing.
			ServiceManager.Documents.CloseDocument(_document, SaveOptions.SaveNoChanges);
		}

		protected override void OnHelpRequested( HelpEventArgs e )
		{
			// F1 inside the document views goes to the standard help command. Elsewhere in the
			// dialog it shows the dialog's own help topic. Either way the event counts as handled.
			if ( _docManager.ContainsFocus )
			{
				ServiceManager.Commands.InvokeCommand( "F1Help", "Standard", null );
			}
			else
			{
				ServiceManager.Help.ShowHelpFromF1Keyword(Common.CommonHelpKeywords.DocumentDialog);
			}
			e.Handled = true;
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btReset = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btOK = new DevExpress.XtraEditors.SimpleButton();
			this.bottomLine = new Devart.Shell.Controls.LineControl();
			this.SuspendLayout();
			// 
			// btReset
			// 
			this.btReset.Anchor = ( (AnchorStyles)( AnchorStyles.Bottom | AnchorStyles.Left ) );
			this.btReset.Enabled = false;
			this.btReset.Location = new System.Drawing.Point( 10, 685 );
			this.btReset.Name = "btReset";
			this.btReset.Size = new System.Drawing.Size( 80, 25 );
			this.btReset.TabIndex = 101;
			this.btReset.Text = "Reset";
			this.btReset.Click += new EventHandler(btReset_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ( (AnchorStyles)( AnchorStyles.Bottom | AnchorStyles.Right ) );
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point( 921, 685 );
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size( 75, 25 );
			this.btCancel.TabIndex = 103;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.Anchor = ( (AnchorStyles)( AnchorStyles.Bottom | AnchorStyles.Right ) );
			this.btOK.DialogResult = DialogResult.OK;
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point( 840, 685 );
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size( 75, 25 );
			this.btOK.TabIndex = 102;
			this.btOK.Text = "OK";
			// 
			// bottomLine
			// 
			this.bottomLine.Anchor = ( (AnchorStyles)( ( AnchorStyles.Bottom | AnchorStyles.Left ) 
				| AnchorStyles.Right ) );
			this.bottomLine.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.bottomLine.LineLocation = DevExpress.XtraEditors.LineLocation.Top;
			this.bottomLine.LineVisible = true;
			this.bottomLine.Location = new System.Drawing.Point( 0, 673 );
			this.bottomLine.Name = "bottomLine";
			this.bottomLine.Size = new System.Drawing.Size( 1008, 2 );
			this.bottomLine.TabIndex = 100;
			// 
			// DocumentDialog
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size( 1008, 720 );
			this.Controls.Add( this.btReset );
			this.Controls.Add( this.btOK );
			this.Controls.Add( this.btCancel );
			this.Controls.Add( this.bottomLine );
			this.MinimumSize = new System.Drawing.Size( 400, 280 );
			this.Name = "DocumentDialog";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion

		private void InitializeControls()
		{
			// Replaces the designer's literal button texts with localized strings. It must run
			// after InitializeComponent has created the buttons.
			btReset.Text = ShellRes.DocumentDialog_btReset_Text;
			btOK.Text = ShellRes.DocumentDialog_btOK_Text;
			btCancel.Text = ShellRes.DocumentDialog_btCancel_Text;
		}

		#region IDocumentWindow Members

		public IDocument Document
		{
			get { return _document; }
		}

		public IDocumentView ActiveView
		{
			get { return _docManager == null ? null : _docManager.ActiveView; }
			set {
				// A view that is hidden or has no control yet is first opened through the
				// document. It then becomes the active view of the manager. Assigning the current
				// view again does nothing.
				if ( _docManager.ActiveView != value )
				{
					if ( value != null )
					{
						if ( !value.Visible || value.Control == null ) 
							_document.OpenView( value );
					}
					_docManager.ActiveView = value;
				}
			}
		}

		public IHierarchy Hierarchy
		{
			get { return _document.Hierarchy; }
		}

		public INode Item
		{
			get { return _document.Item; }
		}

		public void OpenView(IDocumentView view)
		{
			_docManager.OpenView(view);
		}

		public void CloseView(IDocumentView view)
		{
			_docManager.CloseView(view);
		}

		public void SwapViews()
		{
			// This dialog offers no view swapping, and callers get NotSupportedException.
			throw new NotSupportedException();
		}

        public void OnDocumentStateChanged()
        {
            // If the short caption is "Orders", a modified document shows "Orders*". The text then
            // passes through DuplicateMnemonicChar before it becomes the dialog title.
            string text = MiscUtils.GetShortCaption(_document.Name, this);
            if (_document.Modified)
                text += "*";
            Text = FileUtils.DuplicateMnemonicChar(text);
        }

		public void OnDocumentClosed()
		{
		}

		#endregion

		#region IWindow Members

		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		#endregion

		#region ISelectedObjectsContainer Members

		public object SelectedObject
		{
			// Returns the first selected item, or null when nothing is selected.
			get { return ( _selection == null || _selection.Count == 0 ) ? null : _selection[0]; }
			set { SelectObjects( value, false ); }
		}

		public ICollection SelectedObjects
		{
			get { return _selection; }
			set { SelectObjects( value, true ); }
		}

		#endregion

		#region IHelpContext Members

		public IHelpContext HelpContext
		{
			get { return _helpContext; }
			set { _helpContext = value; }
		}

		#endregion

		#region IWindow Members

		public void ShowNoActivate()
		{
		}

		void IWindow.Activate()
		{
			Activate();
		}

		bool IWindow.Visible
		{
			get { return base.Visible; }
			set { base.Visible = value; }
		}

		/// <summary>
		/// This hides Form.Close so the IWindow contract gets a bool: false when OnClosing cancels.
		/// </summary>
		public new bool Close()
		{
			base.Close();

			// A modal dialog counts as closed once a DialogResult is set. A modeless one counts as
			// closed once it is disposed.
			return Modal ? DialogResult != DialogResult.None : IsDisposed;
		}
		#endregion

		#region ICommandTarget Members

		public string ShortcutContext
		{
			get
			{
				// The shortcut context comes from the active view when it is a command target, and
				// is empty otherwise.
				ICommandTarget target = ActiveView as ICommandTarget;
				if ( target != null )
					return target.ShortcutContext;
				return string.Empty;
			}
		}

		public void RegisterCommandHandlers( string command, string group, CommandHandler invoke, CommandHandler update )
		{
			// Handlers cannot be registered on the dialog itself; any attempt throws.
			throw new InvalidOperationException();
		}
		
		public CommandStatus UpdateCommand( ICommand command, object target )
		{
			return ServiceManager.Commands.UpdateCommand(command, target, GetCommandTargets() );
		}

		/// <summary>
		/// Invokes Command.
		/// </summary>
		public CommandStatus InvokeCommand( ICommand command, object target )
		{
			IList<ICommandTarget> targets = GetCommandTargets();
			CommandStatus res = ServiceManager.Commands.InvokeCommand(command, target, targets );
		
			// After the command runs, this dialog and its document are set as active again.
			ServiceManager.Windows.ActiveWindow = this;
			ServiceManager.Documents.ActiveDocument = this.Document;

            // After Standard/Undo, Reset is re-evaluated the same way CanReset does it, so it
            // turns off once nothing is left to undo.
            if ( command.Name == "Undo" && command.Group == "Standard" )
            {
                CommandStatus st = ServiceManager.Commands.UpdateCommand( command, target, targets );
                btReset.Enabled = st == CommandStatus.Command && command.Enabled;
            }

			return res;
		}

		#endregion

        private void SelectObjects(object value, bool multiple)
        {
            MiscUtils.SetSelectedObjects(ref _selection, value, multiple);

            IPropertyBrowserService pb = ServiceManager.TryGetService<IPropertyBrowserService>();
            if (pb != null)
                pb.UpdateSelectedObject(false);
        }

		private IList<ICommandTarget> GetCommandTargets()
		{
			// Targets are listed in this order: the document, then the active view's control, then
			// the local helper. Each of the first two is added only if it implements
			// ICommandTarget.
			List<ICommandTarget> targets = new List<ICommandTarget>();

			ICommandTarget target = _document as ICommandTarget;
			if ( target != null )
				targets.Add( target );

			if ( ActiveView != null )
			{
				target = ActiveView.Control as ICommandTarget;
				if ( target != null )
					targets.Add( target );
			}

			targets.Add(targetHelper);

			return targets;
		}

		/// <summary>
		/// Reset is allowed only if the Standard/Undo command exists, reports CommandStatus.Command
		/// over this dialog's targets, and is enabled.
		/// </summary>
		private bool CanReset()
		{
			ICommand cmd = ServiceManager.Commands.FindCommand("Undo", "Standard");
			return cmd != null &&
                ( ServiceManager.Commands.UpdateCommand( cmd, null, GetCommandTargets() ) == CommandStatus.Command && cmd.Enabled );
		}

		private void DocumentChanged( IDocument document )
		{
			// Events for other documents are ignored. For this document, Reset follows CanUndo and
			// OK follows Modified.
			if ( document == _document )
			{
				btReset.Enabled = document.CanUndo;
				btOK.Enabled = document.Modified;
			}
		}

		private void ActiveViewChanged( IDocumentWindow window, IDocumentView oldView, IDocumentView newView )
		{
			// Only view changes in this document's own window re-evaluate Reset.
			if ( window == Document.Window )
			{
				btReset.Enabled = CanReset();
			}
		}

        private void btReset_Click( object sender, EventArgs e )
        {
            // Reset undoes one step through the standard Undo command. Both buttons are then
            // refreshed from the document's new state.
            ICommand cmd = ServiceManager.Commands.FindCommand("Undo", "Standard");
            if (cmd != null)
                ServiceManager.Commands.InvokeCommand( cmd, null, GetCommandTargets() );
            btOK.Enabled = _document.Modified;
            btReset.Enabled = CanReset();
        }

    }
}
