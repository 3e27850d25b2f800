/*
 * Hosts a connection editor control supplied by a database provider inside a modal dialog, and
 * hands back the connection the user confirms. The constructor takes the provider at index 0 from
 * the provider service, creates that provider's editor control, puts it in the group box and grows
 * the form to fit it. CreateConnection and ModifyConnection can swap in another provider's editor
 * through UseProvider, load the connection into the editor and show the dialog. The OK handler
 * writes the editor's values back into the shared connection field before the dialog closes. Test
 * Connection opens a throwaway connection built from the editor's current string.
 */
namespace ConnectionEditor
{
	internal class ConnectionEditorForm : Devart.Shell.Controls.SizeableDialog, Devart.SytaTor.IDataConnectionEditorForm
	{
		private System.ComponentModel.Container components;
		private DevExpress.XtraEditors.SimpleButton btCancel;
		private DevExpress.XtraEditors.SimpleButton btOK;
		private DevExpress.XtraEditors.GroupControl groupBox;
		private DevExpress.XtraEditors.SimpleButton btHelp;
		private DevExpress.XtraEditors.SimpleButton btTestConnection;
		/// <summary>
		/// Current provider; UseProvider replaces it, and the editor control, the support objects
		/// and the test connection are all created from whichever provider is held here at the
		/// time.
		/// </summary>
		private Devart.SytaTor.IDatabaseProvider databaseProvider;
		/// <summary>
		/// Provider-made control that is also a child of the group box; this field and that child
		/// must change together, as UseProvider does.
		/// </summary>
		private Devart.SytaTor.IDataConnectionEditor connectionEditor;

		/// <summary>
		/// Connection being edited; it must be set before ShowDialog, because the OK handler saves
		/// the editor's values into it.
		/// </summary>
		private Devart.SytaTor.IDataConnection connection;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ConnectionEditorForm()
		{
			// Provider and editor lookups are skipped in the designer; outside it, a missing
			// provider or editor throws OperationCanceledException, so no form is built.
			if (!base.DesignMode)
			{
				databaseProvider = Devart.Shell.ServiceManager.GetService<Devart.SytaTor.IDatabaseProviderService>()[0];
				if (databaseProvider == null)
				{
					throw new System.OperationCanceledException();
				}
			}
			InitializeComponent();
			InitializeLocalization();
			base.Size = new System.Drawing.Size(463, 532);
			if (!base.DesignMode)
			{
				connectionEditor = (Devart.SytaTor.IDataConnectionEditor)databaseProvider.CreateObject("DataConnectionEditor");
				if (connectionEditor == null)
				{
					throw new System.OperationCanceledException();
				}
				System.Windows.Forms.Control @object = (System.Windows.Forms.Control)connectionEditor;
				// Anchored on all four sides, so the editor stretches with the group box when the
				// dialog is resized.
				@object.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
				groupBox.Controls.Add(@object);
				// The client area grows by however much the editor exceeds the group box and never
				// shrinks: an editor 400 wide in a group box 350 wide adds 50 pixels, while one
				// 300 wide adds 0.
				int widthExcess = @object.Size.Width - groupBox.Size.Width;
				int heightExcess = @object.Size.Height - groupBox.Size.Height;
				base.ClientSize = new System.Drawing.Size(base.ClientSize.Width + ((widthExcess >= 0) ? widthExcess : 0), base.ClientSize.Height + ((heightExcess >= 0) ? heightExcess : 0));
				base.LayoutInfo = Devart.Shell.Common.Utils.LayoutInfo.CenterScreen;
				base.LayoutInfo = Devart.Shell.Common.Utils.LayoutInfo.MinimumSize;
			}
			// Runs after the fitting above, so the minimum size locks in the fitted size.
			UpdateSizeLimits();
		}

		protected override string HelpKeyword
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Read from whichever editor is current, so after UseProvider swaps editors the
				// help keyword follows the new provider.
				return connectionEditor.HelpKeyword;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void AdjustControls()
		{
			System.Windows.Forms.Control @object = (System.Windows.Forms.Control)connectionEditor;
			@object.Location = new System.Drawing.Point(2, 2);
			// The Office2003 visual style leaves a 5-pixel inset, and any other style or no style
			// leaves 4: in the other styles a group box client area of 298×350 gives a 294×346
			// editor placed at (2,2).
			bool notOffice2003 = Devart.Shell.ServiceManager.VisualStyle == null || Devart.Shell.ServiceManager.VisualStyle.Style != Devart.Shell.VisualStyle.Office2003;
			int inset = notOffice2003 ? 4 : 5;
			@object.Size = new System.Drawing.Size(groupBox.ClientSize.Width - inset, groupBox.ClientSize.Height - inset);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// Passing the group box itself as the start control moves focus to the first tab-stop
			// control nested in it, so the editor's first field gets focus rather than a button.
			groupBox.SelectNextControl((System.Windows.Forms.Control)groupBox, true, true, true, false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateSizeLimits()
		{
			((System.Windows.Forms.Control)this).MinimumSize = base.Size;
			// The minimum is the current size, so the dialog can't shrink below what the
			// constructor fitted. Height is otherwise fixed and may grow by 26% only with large
			// system fonts: a 532 minimum gives a 670 maximum (532 × 1.26 = 670.32, truncated).
			// Width may grow up to the system's largest trackable window.
			int maximumHeight;
			System.Drawing.Size minimumSize = ((System.Windows.Forms.Control)this).MinimumSize;
			maximumHeight = minimumSize.Height;
			if (Devart.Shell.Utils.WinUtils.SystemHasLargeFonts)
			{
				maximumHeight = (int)(maximumHeight * 1.26);
			}
			((System.Windows.Forms.Control)this).MaximumSize = new System.Drawing.Size(System.Windows.Forms.SystemInformation.MaxWindowTrackSize.Width, maximumHeight);
		}
		/// <summary>
		/// Builds a new connection for the provider with the given guid (Guid.Empty keeps the
		/// current provider) and returns it only on OK, otherwise null. UseProvider must run first,
		/// so that the support object and the editor that loads the connection come from the same
		/// provider.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Devart.SytaTor.IDataConnection CreateConnection(System.Guid guidDatabaseProvider, System.Windows.Forms.IWin32Window owner)
		{
			Devart.SytaTor.IDataConnection result = null;
			UseProvider(guidDatabaseProvider);
			Devart.SytaTor.IDataConnectionSupport dataConnectionSupport = (Devart.SytaTor.IDataConnectionSupport)databaseProvider.CreateObject("DataConnectionSupport");
			connection = new Devart.SytaTor.DataConnection(Devart.Shell.ServiceManager.GetService<Devart.SytaTor.IDataConnectionService>(), dataConnectionSupport);
			connection.SecurityInfo["Password"] = string.Empty;
			connectionEditor.LoadProperties(this.connection);
			if (((System.Windows.Forms.Form)this).ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
			{
				result = connection;
			}
			return result;
		}
		/// <summary>
		/// Edits the given connection in place, since the OK handler saves into that same object.
		/// On OK the ref argument gets that object back and true is returned; on any other result
		/// it returns false and leaves the argument as passed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ModifyConnection(ref Devart.SytaTor.IDataConnection dataConnection, System.Windows.Forms.IWin32Window owner)
		{
			connection = dataConnection;
			// The editor swap must come before LoadProperties, so the properties go into the new
			// provider's editor.
			UseProvider(dataConnection.Provider);
			connectionEditor.LoadProperties(dataConnection);
			if (((System.Windows.Forms.Form)this).ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
			{
				dataConnection = connection;
				return true;
			}
			return false;
		}
		/// <summary>The given provider's editor in place of the first provider's (none given: the first stays).</summary>
		private void UseProvider(System.Guid providerId)
		{
			// Guid.Empty and the current provider's guid both leave the provider and editor
			// untouched, so repeated calls with one guid build the editor only once.
			if (providerId == System.Guid.Empty || providerId == databaseProvider.Guid)
				return;
			databaseProvider = Devart.Shell.ServiceManager.GetService<Devart.SytaTor.IDatabaseProviderService>()[providerId];
			// The old editor leaves the group box before the new one is created and added. The new
			// editor gets no form resize, only AdjustControls' fit to the group box.
			groupBox.Controls.Remove((System.Windows.Forms.Control)connectionEditor);
			connectionEditor = (Devart.SytaTor.IDataConnectionEditor)databaseProvider.CreateObject("DataConnectionEditor");
			groupBox.Controls.Add((System.Windows.Forms.Control)connectionEditor);
			AdjustControls();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			btCancel = new DevExpress.XtraEditors.SimpleButton();
			btOK = new DevExpress.XtraEditors.SimpleButton();
			groupBox = new DevExpress.XtraEditors.GroupControl();
			btHelp = new DevExpress.XtraEditors.SimpleButton();
			btTestConnection = new DevExpress.XtraEditors.SimpleButton();
			((System.Windows.Forms.Control)this).SuspendLayout();
			((System.Windows.Forms.Control)btCancel).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			((System.Windows.Forms.Control)btCancel).Location = new System.Drawing.Point(316, 40);
			((System.Windows.Forms.Control)btCancel).Name = "btCancel";
			((System.Windows.Forms.Control)btCancel).Size = new System.Drawing.Size(75, 25);
			((System.Windows.Forms.Control)btCancel).TabIndex = 3;
			((System.Windows.Forms.Control)btCancel).Text = "&Cancel";
			((System.Windows.Forms.Control)btOK).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)btOK).Location = new System.Drawing.Point(316, 8);
			((System.Windows.Forms.Control)btOK).Name = "btOK";
			((System.Windows.Forms.Control)btOK).Size = new System.Drawing.Size(75, 25);
			((System.Windows.Forms.Control)btOK).TabIndex = 2;
			((System.Windows.Forms.Control)btOK).Click += new System.EventHandler(btOK_Click);
			((System.Windows.Forms.Control)btOK).Text = "&OK";
			((System.Windows.Forms.Control)groupBox).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)groupBox).Location = new System.Drawing.Point(8, 3);
			groupBox.ShowCaption = false;
			((System.Windows.Forms.Control)groupBox).Name = "groupBox";
			((System.Windows.Forms.Control)groupBox).Size = new System.Drawing.Size(298, 350);
			((System.Windows.Forms.Control)groupBox).TabIndex = 0;
			groupBox.TabStop = false;
			((System.Windows.Forms.Control)btHelp).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)btHelp).Location = new System.Drawing.Point(316, 72);
			((System.Windows.Forms.Control)btHelp).Name = "btHelp";
			((System.Windows.Forms.Control)btHelp).Size = new System.Drawing.Size(75, 25);
			((System.Windows.Forms.Control)btHelp).TabIndex = 4;
			((System.Windows.Forms.Control)btHelp).Click += new System.EventHandler(btHelp_Click);
			((System.Windows.Forms.Control)btHelp).Text = "&Help";
			((System.Windows.Forms.Control)btTestConnection).Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)btTestConnection).Location = new System.Drawing.Point(190, 359);
			((System.Windows.Forms.Control)btTestConnection).Name = "btTestConnection";
			((System.Windows.Forms.Control)btTestConnection).Size = new System.Drawing.Size(104, 25);
			((System.Windows.Forms.Control)btTestConnection).TabIndex = 1;
			((System.Windows.Forms.Control)btTestConnection).Click += new System.EventHandler(btTestConnection_Click);
			((System.Windows.Forms.Control)btTestConnection).Text = "&Test Connection";
			((System.Windows.Forms.Form)this).AcceptButton = (System.Windows.Forms.IButtonControl)btOK;
			((System.Windows.Forms.Form)this).CancelButton = (System.Windows.Forms.IButtonControl)btCancel;
			((System.Windows.Forms.Form)this).ClientSize = new System.Drawing.Size(400, 393);
			((System.Windows.Forms.Control)this).Controls.AddRange(new System.Windows.Forms.Control[5]
			{
				(System.Windows.Forms.Control)btHelp,
				(System.Windows.Forms.Control)groupBox,
				(System.Windows.Forms.Control)btCancel,
				(System.Windows.Forms.Control)btOK,
				(System.Windows.Forms.Control)btTestConnection
			});
			((System.Windows.Forms.Form)this).MaximizeBox = false;
			((System.Windows.Forms.Form)this).MinimizeBox = false;
			((System.Windows.Forms.Control)this).Name = "StudioConnectionEditorForm";
			((System.Windows.Forms.Control)this).Text = "Database Connection Properties";
			((System.Windows.Forms.Form)this).ShowInTaskbar = false;
			((System.Windows.Forms.Control)this).ResumeLayout(false);
		}

		/// <summary>
		/// Replaces the designer's literal texts with resource strings; it needs the controls that
		/// InitializeComponent creates, so it must run after it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeLocalization()
		{
			((System.Windows.Forms.Control)btCancel).Text = Devart.SytaTor.StudioRes.StudioConnectionEditorForm_btCancel_Text;
			((System.Windows.Forms.Control)btOK).Text = Devart.SytaTor.StudioRes.StudioConnectionEditorForm_btOK_Text;
			((System.Windows.Forms.Control)btHelp).Text = Devart.SytaTor.StudioRes.StudioConnectionEditorForm_btHelp_Text;
			((System.Windows.Forms.Control)btTestConnection).Text = Devart.SytaTor.StudioRes.StudioConnectionEditorForm_btTestConnection_Text;
			((System.Windows.Forms.Control)this).Text = Devart.SytaTor.StudioRes.StudioConnectionEditorForm_this_Text;
		}

		/// <summary>
		/// btOK carries no DialogResult of its own, unlike btCancel, so the dialog closes only when
		/// this handler sets OK after a successful save. An empty connection string or any failure
		/// while saving goes to the shell's exception handler and leaves the dialog open.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void btOK_Click(object sender, System.EventArgs e)
		{
			((System.Windows.Forms.ContainerControl)this).ActiveControl = null;
			// Focus was cleared just above, so the focused editor field's leave and validation run
			// before the connection string is read.
			try
			{
				string text = connectionEditor.ConnectionString.ToString();
				if (text == "")
				{
					throw new Devart.Shell.MessageException(Devart.SytaTor.CommonServicesSR.ConnectionEditorForm_EmptyConnectionString);
				}
				connectionEditor.SaveProperties(connection);
				((System.Windows.Forms.Form)this).DialogResult = System.Windows.Forms.DialogResult.OK;
			}
			catch (System.Exception ex)
			{
				Devart.Shell.ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Tests with a separate support object built from the current provider and never touches
		/// the edited connection. The finally block disposes that object and stops the wait
		/// indicator even when opening fails, and the inner catch turns any failure into a shown
		/// error.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void btTestConnection_Click(object sender, System.EventArgs e)
		{
			Devart.Shell.ServiceManager.Wait.Start();
			Devart.SytaTor.IDataConnectionSupport dataConnectionSupport = null;
			try
			{
				try
				{
					string text = connectionEditor.ConnectionString.ToString();
					if (text == "")
					{
						throw new Devart.Shell.MessageException(Devart.SytaTor.CommonServicesSR.ConnectionEditorForm_EmptyConnectionString);
					}
					dataConnectionSupport = (Devart.SytaTor.IDataConnectionSupport)databaseProvider.CreateObject("DataConnectionSupport");
					dataConnectionSupport.ConnectionString = text;
					dataConnectionSupport.Open();
					Devart.Shell.ServiceManager.Messages.ShowMessage(this, Devart.SytaTor.CommonServicesSR.SuccessfullyConnected);
				}
				catch (System.Exception ex)
				{
					Devart.Shell.ServiceManager.HandleException(this, ex);
				}
			}
			finally
			{
				if (dataConnectionSupport != null)
				{
					dataConnectionSupport.Dispose();
				}
				Devart.Shell.ServiceManager.Wait.Stop();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void btHelp_Click(object sender, System.EventArgs e)
		{
			base.ShowHelp();
		}
	}
}
