/*
 * A resizable dialog that hosts a DatabaseActionControl and inserts the presenter's view into its
 * content area when it loads. Presenter must be assigned before the form loads, because OnLoad
 * subscribes to it and reads its view. Button-panel events reach handlers that call presenter
 * methods. Presenter events in turn switch button enablement, add or remove the modified marker in
 * the title, or close the dialog. A cancel request asks the user on the UI thread and sets
 * DialogResult to Abort, which makes the later ActionsDone handler close the form. The IWindow and
 * IStandaloneWindow members delegate to the form itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.Controls
{
	/// <summary>
	/// Represents a dialog with database action control.
	/// </summary>
	public class DatabaseActionDialog : SizeableDialog, IStandaloneWindow, IWindow, IDisposable
	{
		#region Fields		

		/// <summary>
		/// SetModified appends this marker to the title and later removes the last two characters,
		/// which is the marker's length.
		/// </summary>
		private const string NewMarker = " *";
		/// <summary>
		/// Property name used both to create the data bindings and to look them up again in
		/// UpdateDataBinding.
		/// </summary>
		private const string EnabledProperty = "Enabled";

		private DatabaseActionControl databaseActionControl;
		private IVisualStyleService visualService;
		private int imageId = 0;
		/// <summary>
		/// Icon cloned from the image service; the dialog owns it and disposes it on replacement
		/// and in Dispose.
		/// </summary>
		private Icon ownedIcon;
		private IHelpContext helpContext;
		#endregion Fields

		///////////////////////////////////////////////////////////////////////

		public DatabaseActionDialog(int imageId)
		{
			InitializeComponent();
			LayoutInfo = LayoutInfo.SavePosition|LayoutInfo.SaveSize;
			NeedCenterOnStart = true;

			this.imageId = imageId;

			// An image id of -1 means no icon and no style subscription, so visualService stays
			// null; Dispose checks for that.
			if (imageId == -1 )
				ShowIcon = false; 
			else
			{

				ShowIcon = true;

				visualService = ServiceManager.GetService<IVisualStyleService>();
				visualService.StyleChanged += VisualStyleChanged;

				SetupVisualStyle();
			}
		}

		#region Dispose realization

		/// <summary>
		/// Releases the unmanaged resources used by a <see cref="Window"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (visualService != null)
					visualService.StyleChanged -= VisualStyleChanged;

				if (ownedIcon != null)
				{
					ownedIcon.Dispose();
					ownedIcon = null;
				}

				// The dialog disposes the presenter it was given, so callers must not keep using
				// it afterwards.
				if( this.Presenter != null)
				{
					this.Presenter.Dispose();

					this.Presenter = null;
				}
			}

			base.Dispose(disposing);
		}

		#endregion Dispose realization

        #region Propperties

        /// <summary>
        /// Database action presenter.
        /// </summary>
        public DatabaseActionPresenter Presenter { get; set; }

        #endregion Propperties

		///////////////////////////////////////////////////////////////////////
		#region Help handling
		public void SetHelpKeyword( string keyword )
		{
			HelpKeyword = keyword;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// clear modification flag
			SetModified(false);

			// init presenter events
			Presenter.Modified += Presenter_Modified;
			// Presenter is dereferenced here without a check, so it must be set before the form
			// loads.
			Presenter.ActionsStarted += Presenter_ActionsStarted;
			Presenter.ActionsDone += Presenter_ActionsDone;
			Presenter.CustomObjectsListChanged += Presenter_CuctomObjectsListChanged;
			Presenter.CancelRequested += Presenter_PauseRequested;
			Presenter.OnClose += Presenter_OnClose;

			// The cast throws if the view is not a Control; a null view fails the check that
			// follows.
			Control view = (Control)Presenter.View;
			if (view == null)
				throw new InvalidOperationException("The view must be initialized.");

			view.Dock = DockStyle.Fill;
			// Disposing the hosted view closes the dialog.
			view.Disposed += view_Disposed;
			databaseActionControl.Content.Controls.Add(view);

			// Sets the initial state; the binding added just below then keeps the button in step
			// with the presenter.
			databaseActionControl.Buttons.ButtonScriptChanges.Enabled = Presenter.AllowGettingSql;

			// OK follows the presenter's CanExecute. UpdateDataBinding calls ReadValue to pull
			// fresh values after each Modified event.
			databaseActionControl.Buttons.ButtonOk.DataBindings.Add(EnabledProperty,
				Presenter, "CanExecute", false, DataSourceUpdateMode.OnPropertyChanged);

			databaseActionControl.Buttons.ButtonScriptChanges.DataBindings.Add(EnabledProperty,
                Presenter, "CanGetStriptChanges", false, DataSourceUpdateMode.OnPropertyChanged);

			if (!String.IsNullOrEmpty(Presenter.ExecutionButtonText))
				databaseActionControl.Buttons.ButtonOk.Text = Presenter.ExecutionButtonText;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// While actions run, Pause's result decides the outcome: true cancels closing and
			// keeps the dialog open.
			if( this.Presenter.IsRunning )
			{
				e.Cancel = this.Presenter.Pause();
			}

			base.OnClosing(e);
		}		

		protected override void OnClosed(EventArgs e)
		{
			Presenter.ActionsStarted -= Presenter_ActionsStarted;
			Presenter.ActionsDone -= Presenter_ActionsDone;
			Presenter.CustomObjectsListChanged -= Presenter_CuctomObjectsListChanged;
			Presenter.OnClose -= Presenter_OnClose;

			// For any result other than Cancel, such as OK set by btnOk_Click or Abort set after a
			// confirmed cancel request, the presenter's CancelAction is called.
			if (DialogResult != DialogResult.Cancel)
			{                
                Presenter.CancelAction();
			}

			base.OnClosed(e);
		}

		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Form.HelpRequested"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.Windows.Forms.HelpEventArgs"/> that contains the event data.</param>
		protected override void OnHelpRequested(HelpEventArgs e)
		{
			// Uses the keyword from SetHelpKeyword; marking the event handled stops the default
			// help processing.
			ServiceManager.Help.ShowHelpFromF1Keyword(HelpKeyword);

			e.Handled = true;
		}

		#endregion Help handling

		///////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Sets a value indicating whether the action settings have been modified.
		/// </summary>
		protected void SetModified(bool isModified)
		{
			Modified = isModified;

			if (Modified)
			{
				// For example, "Edit Table" becomes "Edit Table *"; a second true leaves it
				// unchanged, and false strips the two characters again.
				if (!Text.EndsWith(NewMarker))
					Text += NewMarker;
			}
			else
			{
				if (Text.EndsWith(NewMarker))
					Text = Text.Remove(Text.Length - 2, 2);
			}
		}

		private void UpdateDataBinding()
		{
			// Guards the indexer, because the bindings exist only after OnLoad has run.
			if (databaseActionControl.Buttons.ButtonOk.DataBindings.Count > 0)
				databaseActionControl.Buttons.ButtonOk.DataBindings[EnabledProperty].ReadValue();

			if (databaseActionControl.Buttons.ButtonScriptChanges.DataBindings.Count > 0)
				databaseActionControl.Buttons.ButtonScriptChanges.DataBindings[EnabledProperty].ReadValue();
		}

		private void SetupVisualStyle()
		{
			// The old icon is disposed only after the new one is assigned, so the form never holds
			// a disposed icon.
			Icon previousIcon = ownedIcon;
			using (Bitmap bitmap = new Bitmap(ServiceManager.Images.GetImage(imageId)))
			{
				// GetHicon creates an unmanaged handle that Icon.FromHandle does not own, so the
				// icon is cloned and the handle is destroyed in finally.
				IntPtr hIcon = bitmap.GetHicon();
				try
				{
					using (Icon temp = Icon.FromHandle(hIcon))
						ownedIcon = (Icon)temp.Clone();
				}
				finally
				{
					Devart.Common.UnsafeNativeMethods.DestroyIcon(hIcon);
				}
			}
			this.Icon = ownedIcon;
			if (previousIcon != null)
				previousIcon.Dispose();
		}
		
		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.databaseActionControl = new Devart.SytaTor.Controls.DatabaseActionControl();
            this.SuspendLayout();
            // 
            // databaseActionControl
            // 
            this.databaseActionControl.Buttons.ButtonOk.Width = 95;
            this.databaseActionControl.Buttons.ButtonCancel.Width = 95;
            this.databaseActionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.databaseActionControl.Name = "databaseActionControl";
            this.databaseActionControl.Buttons.ScriptChangesToQuery += new DevExpress.XtraBars.ItemClickEventHandler(this.ToQuery_ItemClick);
            this.databaseActionControl.Buttons.ScriptChangesToClipboard += new DevExpress.XtraBars.ItemClickEventHandler(this.ToClipboard_ItemClick);
            this.databaseActionControl.Buttons.ButtonOkClicked += new System.EventHandler(this.btnOk_Click);
            this.databaseActionControl.Buttons.ButtonCancelClicked += new System.EventHandler(this.btnCancel_Click);
            this.AcceptButton = this.databaseActionControl.Buttons.ButtonOk;
            this.CancelButton = this.databaseActionControl.Buttons.ButtonCancel;
            this.ShowInTaskbar = true;
            this.Controls.Add(this.databaseActionControl);
            this.HelpButton = true;
            this.ClientSize = new System.Drawing.Size(510, 320);
            this.MinimumSize = new System.Drawing.Size(510, 300);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
		}

		#endregion

		#region Event handlers

		private void VisualStyleChanged(object sender, EventArgs e)
		{
			SetupVisualStyle();
		}

		#endregion Event handlers

		private void ToQuery_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Presenter.ScriptToDocument();

			// Brings focus back to the dialog after the script has been sent to a document.
			Focus();
		}

		private void ToClipboard_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Presenter.ScriptToBuffer();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
            Presenter.ExecuteActions();
			// Actions run first; setting DialogResult afterwards closes the form when it is shown
			// modally.
			DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void Presenter_Modified(object sender, EventArgs<bool> e)
		{
			SetModified(e.Value);
			UpdateDataBinding();
		}

		private void Presenter_ActionsStarted(object sender, EventArgs e)
		{
			ChangeApplyButtonsStatus(false, false);
		}

		private void Presenter_ActionsDone(object sender, EventArgs<bool> e)
		{
			// Both buttons take the success flag, and Cancel is relabelled as a close button. If
			// the user had confirmed an abort, the dialog closes now.
			ChangeApplyButtonsStatus(e.Value, e.Value);
			databaseActionControl.Buttons.ButtonCancel.Text = Devart.SytaTor.SR.CloseButtonText;
			if (DialogResult == DialogResult.Abort)
				Close();
		}

		private void Presenter_CuctomObjectsListChanged(object sender, EventArgs<bool> e)
		{
			// A true flag disables both buttons, and false enables them.
			ChangeApplyButtonsStatus(!e.Value, !e.Value);
		}

		private void view_Disposed(object sender, EventArgs e)
		{
			Close();
		}

		private void Presenter_OnClose(object sender, EventArgs e)
		{
			Close();
		}

		private void ChangeApplyButtonsStatus(bool btScriptChangesEnabled, bool btOkEnable)
		{
			databaseActionControl.Buttons.ButtonOk.Enabled = btOkEnable;

			// The script button is changed only when the presenter allows SQL; Refresh repaints it
			// at once.
			if (Presenter.AllowGettingSql)
			{
				databaseActionControl.Buttons.ButtonScriptChanges.Enabled = btScriptChangesEnabled;
                databaseActionControl.Buttons.ButtonScriptChanges.Refresh();
			}
		}

		private void Presenter_PauseRequested(object sender, DatabaseActionPresenter.DatabaseActionCancelEventArgs e)
		{
			// The question is shown on the UI thread. Invoke blocks, so e.CanContinueExecution is
			// read only after the user has answered.
			MethodInvoker invoker = new MethodInvoker(() => 
			{
				if(ServiceManager.Messages.AskQuestionFormatted(this, SR.AskAbortExecution, new object[] { }))
					e.CanContinueExecution = false;
			});

			if (this.InvokeRequired)
				this.Invoke(invoker);
			else
				invoker.DynamicInvoke();

			// Abort marks the dialog so that Presenter_ActionsDone closes it once the running
			// actions stop.
			if(!e.CanContinueExecution)
				DialogResult = DialogResult.Abort;
		}

		public bool Modified { get; private set; }

		#region IWindow Members

		public IWin32Window Window
		{
			get { return this; }
		}

		bool IWindow.Close()
		{
			Close();
			// Always reports success, even if closing is cancelled in OnClosing.
			return true;
		}

		public string Caption
		{
            get { return Text; }
			// The setter ignores its value; the caption always mirrors the form's Text.
			set { }
		}

		public IHelpContext HelpContext
		{
			get { return helpContext; }
			set { helpContext = value; }
		}

		public void ShowNoActivate()
		{
			Visible = true;
		}

		DialogResult IStandaloneWindow.ShowDialog()
		{
			return base.ShowDialog();
		}

		event EventHandler IStandaloneWindow.Closed
		{
			// Forwards subscriptions straight to the form's own Closed event.
			add { base.Closed += value; }
			remove { base.Closed -= value; }
		}

		bool IWindow.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		void IWindow.Activate()
		{
			base.Activate();
		}

		#endregion
	}
}
