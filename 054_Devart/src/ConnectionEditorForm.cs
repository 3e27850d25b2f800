/*
 * Runs a modal dialog that creates or edits a database connection over three pages: provider
 * choice, a provider-supplied editor control, and a property grid over the connection string.
 * CreateConnection and ModifyConnection set dataProvider or connection, fill the provider list
 * with InitProviders and then show the dialog. Selecting a list entry calls SetCurrentProvider,
 * which hosts the provider's editor on the Connection page and loads the connection into it. On
 * OK, btOK_Click saves the editor's properties into the connection, and the caller returns it and
 * stores the provider Guid in the registry. The left pager list and the tab control mirror each
 * other's selection, and the later pages can be shown only while an editor is loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
using Devart.SytaTor;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraVerticalGrid;

internal class ConnectionEditorForm : Devart.Shell.Controls.SizeableDialog, IDataConnectionEditorForm
{
	/// <summary>
	/// Registry value name under the dialog's key, holding the Guid string of the provider of the
	/// last accepted connection.
	/// </summary>
	private const string strLastUsedProvider = "LastUsedProvider";

	#region Init/Dispose/Loading ...

	public ConnectionEditorForm()
	{
		InitializeComponent();
		InitializeResources();
		this.LayoutInfo = Devart.Shell.Utils.LayoutInfo.WindowSize | Devart.Shell.Utils.LayoutInfo.RelativeControlWidths;
		if (WinUtils.SystemHasLargeFonts)
			this.lbxPager.Width += 10;
		Image bitmap;
		// An application name ending in "2012" picks the PNG strip; otherwise the bitmap strip is
		// used. AddStrip cuts either strip into 48x48 images, as set in InitializeComponent.
		if (ServiceManager.Shell.ApplicationName.EndsWith("2012"))
			bitmap = Image.FromStream(GetType().Assembly.GetManifestResourceStream("Images.ConnectionDialog.2012.png"));
		else
			bitmap = Image.FromStream(GetType().Assembly.GetManifestResourceStream("Images.ConnectionDialog.bmp"));
		this.imageList1.Images.AddStrip(bitmap);
		// Discolored copies of the Connection and Parameters icons are appended after the strip;
		// with a three-image strip they land at 3 and 4, where lbxPager_DrawItem looks for them.
		this.imageList1.Images.Add(Devart.Shell.Utils.MiscUtils.DiscolorImage((Bitmap)this.imageList1.Images[1]));
		this.imageList1.Images.Add(Devart.Shell.Utils.MiscUtils.DiscolorImage((Bitmap)this.imageList1.Images[2]));
		HelpKeyword = "Devart.SytaTor.ConnectionEditor";
	}

	#region Component Designer generated code

	private System.ComponentModel.IContainer components = null;

	protected DevExpress.XtraEditors.SimpleButton OkButton;
	protected new DevExpress.XtraEditors.SimpleButton CancelButton;
	private DevExpress.XtraEditors.ListBoxControl lbxPager;
	private Devart.Shell.Controls.CustomTabControl tabControl;
	private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGrid;
	private DevExpress.XtraEditors.ListBoxControl lbxProvider;
	private DevExpress.XtraTab.XtraTabPage tpDataSource;
	private DevExpress.XtraTab.XtraTabPage tpAll;
	private DevExpress.XtraTab.XtraTabPage tpConnection;

	/// <summary>
	/// Editor control currently hosted on tpConnection; it is null until a provider loads and again
	/// after a load fails, and the OK, validating and test handlers dereference it.
	/// </summary>
	private Devart.SytaTor.IDataConnectionEditor dataconnection;

	private System.Windows.Forms.ImageList imageList1;
	protected DevExpress.XtraEditors.SimpleButton TestConnectionButton;
	private DevExpress.XtraEditors.LabelControl lbProvider;
	private Devart.Shell.Controls.LineControl lnProvider;

	/// <summary>
	/// Provider to preselect when the list is filled.
	/// </summary>
	private IDatabaseProvider dataProvider;
	/// <summary>
	/// Connection being edited; after OK it holds the result handed back to the caller.
	/// </summary>
	private IDataConnection connection;

	/// <summary>
	/// List index of the provider whose editor is loaded, or -1 before the first successful load;
	/// btOK_Click maps it back to a provider.
	/// </summary>
	int curProvider = -1;

	/// <summary>
	///    Required method for Designer support - do not modify
	///    the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.OkButton = new DevExpress.XtraEditors.SimpleButton();
		this.CancelButton = new DevExpress.XtraEditors.SimpleButton();
		this.lbxPager = new DevExpress.XtraEditors.ListBoxControl();
		this.tabControl = new Devart.Shell.Controls.CustomTabControl();
		this.tpDataSource = new DevExpress.XtraTab.XtraTabPage();
		this.lbxProvider = new DevExpress.XtraEditors.ListBoxControl();
		this.lbProvider = new DevExpress.XtraEditors.LabelControl();
		this.lnProvider = new Devart.Shell.Controls.LineControl();
		this.imageList1 = new System.Windows.Forms.ImageList(this.components);
		this.tpConnection = new DevExpress.XtraTab.XtraTabPage();
		this.tpAll = new DevExpress.XtraTab.XtraTabPage();
		this.propertyGrid = new DevExpress.XtraVerticalGrid.PropertyGridControl();
		this.TestConnectionButton = new DevExpress.XtraEditors.SimpleButton();
		this.tabControl.SuspendLayout();
		this.tpDataSource.SuspendLayout();
		this.tpAll.SuspendLayout();
		this.SuspendLayout();
		//
		// btOK
		//
		this.OkButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.OkButton.Location = new System.Drawing.Point(224, 505);
		this.OkButton.Name = "btOK";
		this.OkButton.Size = new System.Drawing.Size(75, 25);
		this.OkButton.TabIndex = 100;
		this.OkButton.Text = "&OK";
		this.OkButton.Click += new EventHandler(this.btOK_Click);
		//
		// btCancel
		//
		this.CancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.CancelButton.Location = new System.Drawing.Point(305, 505);
		this.CancelButton.Name = "btCancel";
		this.CancelButton.Size = new System.Drawing.Size(75, 25);
		this.CancelButton.TabIndex = 101;
		this.CancelButton.Text = "&Cancel";
		//
		// lbxPager
		//
		this.lbxPager.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
		this.lbxPager.Items.AddRange(new object[] {
													  "Data Source",
													  "Connection",
													  "Parameters"});
		this.lbxPager.ItemHeight = 76;
		this.lbxPager.Location = new System.Drawing.Point(8, 8);
		this.lbxPager.Name = "lbxPager";
		this.lbxPager.Size = new System.Drawing.Size(76, 489);
		this.lbxPager.SelectedIndex = 0;
		this.lbxPager.TabStop = false;
		this.lbxPager.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.lbxPager_DrawItem);
		this.lbxPager.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxPager_KeyDown);
		this.lbxPager.SelectedIndexChanged += new System.EventHandler(this.lbxPager_SelectedIndexChanged);
		//
		// tabControl
		//
		this.tabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		this.tabControl.Location = new System.Drawing.Point(94, 8);
		this.tabControl.Name = "tabControl";
		this.tabControl.SelectedTabPageIndex = 0;
		this.tabControl.Size = new System.Drawing.Size(318, 489);
		this.tabControl.ShowTabHeader = DevExpress.Utils.DefaultBoolean.False;
		this.tabControl.TabIndex = 103;
		this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
																				   this.tpDataSource,
																				   this.tpConnection,
																				   this.tpAll});
		this.tabControl.SelectedPageChanging += new DevExpress.XtraTab.TabPageChangingEventHandler(this.tabControl_SelectedPageChanging);
		this.tabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabControl_SelectedPageChanged);
		//
		// tpDataSource
		//
		this.tpDataSource.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lbxProvider,
																					this.lbProvider,
																					this.lnProvider});
		this.tpDataSource.ImageIndex = 0;
		this.tpDataSource.Location = new System.Drawing.Point(2, 25);
		this.tpDataSource.Name = "tpDataSource";
		this.tpDataSource.Size = new System.Drawing.Size(292, 339);
		this.tpDataSource.TabIndex = 2;
		this.tpDataSource.Text = "Data Source";
		//
		// lbxProvider
		//
		this.lbxProvider.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		this.lbxProvider.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
		this.lbxProvider.HorizontalScrollbar = true;
		this.lbxProvider.Location = new System.Drawing.Point(0, 25);
		this.lbxProvider.Name = "lbxProvider";
		this.lbxProvider.Size = new System.Drawing.Size(294, 339);
		this.lbxProvider.TabIndex = 1;
		this.lbxProvider.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbxProvider_MouseDown);
		this.lbxProvider.SelectedIndexChanged += new System.EventHandler(lbxProvider_SelectedIndexChanged);
		//
		// lbProvider
		//
		this.lbProvider.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		this.lbProvider.Location = new System.Drawing.Point(4, 6);
		this.lbProvider.Name = "lbProvider";
		this.lbProvider.Size = new System.Drawing.Size(294, 14);
		this.lbProvider.TabIndex = 0;
		this.lbProvider.Text = "Select &database server you want to connect to:";
		//
		// lnProvider
		//
		this.lnProvider.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
		this.lnProvider.Location = new System.Drawing.Point(0, 24);
		this.lnProvider.Name = "lbProvider";
		this.lnProvider.Size = new System.Drawing.Size(294, 1);
		//
		// imageList1
		//
		this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
		this.imageList1.ImageSize = new System.Drawing.Size(48, 48);
		this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
		//
		// tpConnection
		//
		this.tpConnection.DockPadding.All = 1;
		this.tpConnection.ImageIndex = 1;
		this.tpConnection.Location = new System.Drawing.Point(2, 25);
		this.tpConnection.Name = "tpConnection";
		this.tpConnection.Size = new System.Drawing.Size(292, 339);
		this.tpConnection.TabIndex = 3;
		this.tpConnection.Text = "Connection";
		//
		// tpAll
		//
		this.tpAll.Controls.AddRange(new System.Windows.Forms.Control[] {
																			 this.propertyGrid});
		this.tpAll.ImageIndex = 2;
		this.tpAll.Location = new System.Drawing.Point(2, 25);
		this.tpAll.Name = "tpAll";
		this.tpAll.Size = new System.Drawing.Size(292, 339);
		this.tpAll.TabIndex = 0;
		this.tpAll.Text = "Parameters";
		//
		// propertyGrid
		//
		this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
		this.propertyGrid.Name = "propertyGrid";
		this.propertyGrid.OptionsBehavior.ResizeRowHeaders = false;
		this.propertyGrid.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.propertyGrid_ValidatingEditor);
		this.propertyGrid.OptionsView.AutoScaleBands = true;
		this.propertyGrid.OptionsBehavior.ResizeHeaderPanel = true;
		this.propertyGrid.Size = new System.Drawing.Size(292, 339);
		this.propertyGrid.TabIndex = 103;
		this.propertyGrid.Text = "Property Grid";
		//
		// btTestConnection
		//
		this.TestConnectionButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
		this.TestConnectionButton.Enabled = false;
		this.TestConnectionButton.Location = new System.Drawing.Point(94, 505);
		this.TestConnectionButton.Name = "btTestConnection";
		this.TestConnectionButton.Size = new System.Drawing.Size(104, 25);
		this.TestConnectionButton.TabIndex = 104;
		this.TestConnectionButton.Text = "&Test Connection";
		this.TestConnectionButton.Click += new System.EventHandler(this.btTestConnection_Click);
		//
		// ConnectionEditorForm
		//
		this.AcceptButton = this.OkButton;
		base.CancelButton = this.CancelButton;
		this.ClientSize = new System.Drawing.Size(418, 538);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.CancelButton,
																	  this.OkButton,
																	  this.lbxPager,
																	  this.tabControl,
																	  this.TestConnectionButton});
		this.HelpButton = true;
		this.MinimumSize = new System.Drawing.Size(418, 538);
		this.Name = "ConnectionEditorForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Database Connection Properties";
		this.tabControl.ResumeLayout(false);
		this.tpDataSource.ResumeLayout(false);
		this.tpAll.ResumeLayout(false);
		this.ResumeLayout(false);
	}
	#endregion

	/// <summary>
	/// Only the buttons, pages, label, grid and caption are localized; the pager items keep their
	/// designer text.
	/// </summary>
	private void InitializeResources()
	{
		this.OkButton.Text = CommonServicesRes.ConnectionEditorForm_btOK_Text;
		this.CancelButton.Text = CommonServicesRes.ConnectionEditorForm_btCancel_Text;
		this.tpDataSource.Text = CommonServicesRes.ConnectionEditorForm_tpDataSource_Text;
		this.lbProvider.Text = CommonServicesRes.ConnectionEditorForm_lbProvider_Text;
		this.tpConnection.Text = CommonServicesRes.ConnectionEditorForm_tpConnection_Text;
		this.tpAll.Text = CommonServicesRes.ConnectionEditorForm_tpAll_Text;
		this.propertyGrid.Text = CommonServicesRes.ConnectionEditorForm_propertyGrid_Text;

		this.TestConnectionButton.Text = CommonServicesRes.ConnectionEditorForm_btTestConnection_Text;
		this.Text = CommonServicesRes.ConnectionEditorForm_this_Text;
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Holds the form Size at the moment the base class calls LoadRegistryAdditionalInfo, so OnLoad
	/// can reapply it if the size changed afterwards.
	/// </summary>
	Size winSize = Size.Empty;

	protected override void LoadRegistryAdditionalInfo(RegistryKey key)
	{
		if (!DesignMode)
			winSize = Size;
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		if (!winSize.Equals(Size))
			Size = winSize;

		// Large system fonts get a bigger minimum size, in step with the wider pager set in the
		// constructor.
		if (WinUtils.SystemHasLargeFonts)
			this.MinimumSize = new Size(601, 532);
		if (this.tabControl.SelectedTabPage.Controls.Count > 0)
			this.tabControl.SelectedTabPage.SelectNextControl(this.tabControl.SelectedTabPage.Controls[0], true, true,
				true, true);
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged (e);
		// An error deferred by SetCurrentProvider before the form was shown is reported here. Show
		// and DoEvents let the dialog paint first, and clearing the field keeps the error from
		// being reported a second time.
		if (IsHandleCreated && Visible && showException != null)
		{
			Show();
			Application.DoEvents();
			ServiceManager.HandleException(this, showException);
			showException = null;
		}
	}

	#endregion

	#region IDataConnectionEditorForm Members

	public IDataConnection CreateConnection(Guid targetProvider, System.Windows.Forms.IWin32Window owner)
	{
		IDataConnection conn = null;

		// See what provider is needed to be displayed
		IDatabaseProvider provider = null;
		try
		{
			// Guid.Empty asks for the provider saved by the last accepted dialog; any failure
			// resolving it leaves provider null, so nothing is preselected.
			Guid provGuid = targetProvider;
			if (provGuid == Guid.Empty)
				provGuid = GetLastUsedProvider();
			if (provGuid != Guid.Empty)
				provider = ServiceManager.GetService<IDatabaseProviderService>()[provGuid];
		}
		catch
		{
			provider = null;
		}

		// Display form
		bool showExceptions = false;
		try
		{
			dataProvider = provider;
			// From here on, errors are shown to the user as well as traced. The method returns
			// null on Cancel or on any error.
			showExceptions = true;

			InitProviders();

			if (ShowDialog(owner) == DialogResult.OK)
				conn = connection;

			if (conn != null)
				SaveLastUsedProvider(conn.Provider);

		}
		catch (Exception pex)
		{
			Tracer.WriteException(pex);

			if (showExceptions)
				ServiceManager.Messages.ShowError(null, pex);
		}

		// Return the connection if ok
		return conn;
	}

	public bool ModifyConnection(ref IDataConnection connection, System.Windows.Forms.IWin32Window owner)
	{
		bool showExceptions = false;
		try
		{
			this.connection = connection;
			IDatabaseProviderService service = ServiceManager.GetService<IDatabaseProviderService>();
			// The provider lookup and InitProviders run before showExceptions is set, so their
			// errors are only traced and false is returned.
			this.dataProvider = service[connection.Provider];

			InitProviders();
			showExceptions = true;

			// The dialog opens on Parameters; tabControl_SelectedPageChanging sends it back to
			// Data Source if no editor was loaded.
			this.tabControl.SelectedTabPage = this.tpAll;

			if (this.ShowDialog(owner) == DialogResult.OK)
			{
				// This is the same object passed in, unless btOK_Click built a new one because the
				// provider changed.
				connection = this.connection;
				SaveLastUsedProvider(connection.Provider);
				return true;
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
			if (showExceptions)
				ServiceManager.Messages.ShowError(null, ex);
		}
		return false;
	}

	private Guid GetLastUsedProvider()
	{
		Guid result = Guid.Empty;
		RegistryKey key = null;
		try
		{
			// CreateSubKey opens the per-user key under the shell root plus "Dialogs\" and the
			// form Name, creating it if absent.
			key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) +
				"Dialogs\\" + Name);
		}
		catch (Exception e)
		{
			Tracer.WriteException(e);
		}
		if (key != null)
		{
			try
			{
				string s = key.GetValue(strLastUsedProvider) as string;
				// A missing or empty value yields Guid.Empty; a malformed string throws in the
				// Guid constructor, is traced, and also yields Guid.Empty.
				if (!string.IsNullOrEmpty(s))
					result = new Guid(s);
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}
			key.Close();
		}
		return result;
	}

	private void SaveLastUsedProvider(Guid provider)
	{
		RegistryKey key = null;
		try
		{
			key = Registry.CurrentUser.CreateSubKey(
				ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Dialogs\\" + Name);
		}
		catch (Exception e)
		{
			Tracer.WriteException(e);
		}
		if (key != null)
		{
			try
			{
				// The default Guid format written here is the one the Guid constructor in
				// GetLastUsedProvider parses back.
				key.SetValue(strLastUsedProvider, provider.ToString());
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}
			key.Close();
		}
	}

	private void InitProviders()
	{
		// The list is filled only once per form instance.
		if (lbxProvider.Items.Count > 0)
			return;

		IDatabaseProviderService service = ServiceManager.GetService<IDatabaseProviderService>();
		// A sole provider is preselected even when no provider was requested.
		if (dataProvider == null && service.Count == 1)
			dataProvider = service[0];

		foreach (IDatabaseProvider provider in service)
		{
			// Providers with an empty display name are left out of the list, so the selection, OK
			// and test handlers map a list index back to its provider with GetListedProvider.
			if (provider.DisplayName == string.Empty)
				continue;
			lbxProvider.Items.Add(provider.DisplayName);
			if (provider == dataProvider)
				lbxProvider.SelectedIndex = lbxProvider.Items.Count - 1;
		}
		if (lbxProvider.Items.Count == 0)
		{
			this.OkButton.Enabled = false;
			return;
		}

		// If an editor loaded, the pager moves to index 1, which shows the Connection page.
		if (curProvider != -1 && dataconnection != null)
			lbxPager.SelectedIndex = 1;
	}

	private void SetCurrentProvider(IDatabaseProvider provider)
	{
		try
		{
			this.Text = CommonServicesRes.ConnectionEditorForm_this_Text + " - " + provider.DisplayName;

			IDataConnectionEditor ce = (IDataConnectionEditor)
				provider.CreateObject("DataConnectionEditor");
			if (ce == null)
				throw new MessageException(string.Format(CultureInfo.InvariantCulture,
					"Failed to load database provider for {0}.", provider.DisplayName));
			// The old editor is unhooked before its control is disposed, so it stops driving the
			// OK button.
			if (dataconnection != null)
				dataconnection.Change -= new EventHandler(OnChawithge);
			// Disposing a control removes it from the page, so the loop ends once the page is
			// empty.
			while (this.tpConnection.Controls.Count > 0)
				this.tpConnection.Controls[0].Dispose();
			this.tpConnection.Controls.Clear();
			Control control = (Control)ce;
			control.Location = new Point(0, 0);
			this.tpConnection.Controls.Add(control);
			control.Dock = DockStyle.Fill;

			IDataConnection conn;
			// The edited connection is reused only when it belongs to this provider; otherwise a
			// fresh one with an empty password is built.
			if (this.connection != null && this.connection.Provider.Equals(provider.Guid))
				conn = this.connection;
			else
			{
				IDataConnectionSupport dataConnectionSupport = (IDataConnectionSupport)
					provider.CreateObject("DataConnectionSupport");
				conn = new DataConnection(ServiceManager.GetService<IDataConnectionService>(),
					dataConnectionSupport);
				conn.SecurityInfo["Password"] = string.Empty;
			}
			ce.LoadProperties(conn);
			ce.Change += new EventHandler(OnChawithge);
			dataconnection = ce;
			// An earlier failure leaves only Data Source in the tab control, so the other two
			// pages are added back in their original order.
			if (this.tabControl.TabPages.Count == 1)
			{
				this.tabControl.TabPages.Add(this.tpConnection);
				this.tabControl.TabPages.Add(this.tpAll);
			}
			this.OkButton.Enabled = ce.IsConnectionStringUsable;
			// The pager is repainted only when switching from discolored to normal icons.
			if(!winUtilsLoaded)
			{
				winUtilsLoaded = true;
				lbxPager.Invalidate();
			}
		}
		catch(Exception ex)
		{
			if(winUtilsLoaded)
			{
				winUtilsLoaded = false;
				lbxPager.Invalidate();
			}
			dataconnection = null;
			this.tabControl.SelectedTabPage = this.tpDataSource;
			if (this.tabControl.TabPages.Contains(tpConnection))
				this.tabControl.TabPages.Remove(tpConnection);
			if (this.tabControl.TabPages.Contains(tpAll))
				this.tabControl.TabPages.Remove(tpAll);
			this.OkButton.Enabled = false;

			// Before the form is visible, and with a choice of providers, the error is kept for
			// OnVisibleChanged instead of being shown now.
			if ((!IsHandleCreated || !Visible) && this.lbxProvider.Items.Count > 1)
				showException = ex;
			else
				ServiceManager.HandleException(this, ex);

			// With fewer than two listed providers the error is rethrown, so the caller does not
			// record curProvider.
			if (this.lbxProvider.Items.Count < 2)
				throw;
		}
		finally
		{
			// The pager is usable only when more than the Data Source page exists.
			this.lbxPager.Enabled = tabControl.TabPages.Count > 1;
		}
	}

	/// <summary>
	/// True while an editor is loaded; lbxPager_DrawItem uses it to pick normal or discolored
	/// icons.
	/// </summary>
	bool winUtilsLoaded = false;

	/// <summary>
	/// Maps a list index back to a provider by skipping empty display names, the same filter
	/// InitProviders uses. For A (empty name), B and C, index 1 gives C; -1 or a larger index
	/// throws.
	/// </summary>
	private IDatabaseProvider GetListedProvider(int listIndex)
	{
		int index = -1;
		foreach (IDatabaseProvider provider in ServiceManager.GetService<IDatabaseProviderService>())
		{
			if (provider.DisplayName == string.Empty)
				continue;
			if (++index == listIndex)
				return provider;
		}
		throw new ArgumentOutOfRangeException("listIndex");
	}

	private void OnChawithge(object sender, System.EventArgs e)
	{
		// Fired by the editor on each change, so the OK button follows whether the connection
		// string is usable.
		this.OkButton.Enabled = dataconnection.IsConnectionStringUsable;
	}
	private void lbxProvider_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		// Double-clicking the selected provider moves straight to the Connection page.
		if (lbxProvider.SelectedIndex > -1 && e.Button == MouseButtons.Left && e.Clicks == 2)
			if (lbxProvider.GetItemRectangle(lbxProvider.SelectedIndex).Contains(new Point(e.X, e.Y)))
				this.lbxPager.SelectedIndex = 1;
	}

	private void lbxProvider_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Clearing the selection or reselecting the loaded provider does not reload the editor.
		if (lbxProvider.SelectedIndex < 0 || lbxProvider.SelectedIndex == curProvider)
			return;
		try
		{
			IDatabaseProviderService service = ServiceManager.GetService<IDatabaseProviderService>();
			SetCurrentProvider(GetListedProvider(lbxProvider.SelectedIndex));
			curProvider = lbxProvider.SelectedIndex;
		}
		catch (Exception ex)
		{
			ServiceManager.Messages.ShowError(null, ex);
		}
	}

	private void btOK_Click(object sender, System.EventArgs e)
	{
		try
		{
			// Clearing ActiveControl makes the focused editor finish its pending edit before the
			// connection string is read.
			this.ActiveControl = null;
			if (dataconnection.ConnectionString.ToString() == String.Empty)
				throw new MessageException(CommonServicesSR.ConnectionEditorForm_EmptyConnectionString);
			IDatabaseProvider provider = GetListedProvider(curProvider);
			// If the provider changed, the result is a new connection; otherwise the existing one
			// is updated in place.
			if (this.connection == null || provider.Guid != this.connection.Provider)
			{
				this.connection = new DataConnection(ServiceManager.GetService<IDataConnectionService>(),
					(IDataConnectionSupport)provider.CreateObject("DataConnectionSupport"));
				this.connection.SecurityInfo["Password"] = string.Empty;
			}
			dataconnection.SaveProperties(this.connection);
			// Setting DialogResult closes the dialog; on an error it stays open.
			this.DialogResult = DialogResult.OK;
		}
		catch (Exception ex)
		{
			ServiceManager.HandleException(this, ex);
		}
	}

	private void propertyGrid_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
	{
		try
		{
			// After each grid edit the editor reparses the connection string. An exception rejects
			// the edit, and its message becomes the grid's error text.
			dataconnection.OnConnectionStringChanged();
			OkButton.Enabled = dataconnection.IsConnectionStringUsable;
		}
		catch (Exception ex)
		{
			e.ErrorText = ex.Message;
			e.Valid = false;
		}
	}

	private void btTestConnection_Click(object sender, System.EventArgs e)
	{
		Cursor.Current = Cursors.WaitCursor;
		try
		{
			string connectionString = dataconnection.ConnectionString.ToString();
			if (connectionString == String.Empty)
				throw new InvalidOperationException(CommonServicesSR.ConnectionEditorForm_EmptyConnectionString);
			// The provider comes from the list's current selection, and the test connection is
			// closed and disposed by the using block.
			IDataConnectionSupport dataConnectionSupport = (IDataConnectionSupport)GetListedProvider(this.lbxProvider.SelectedIndex).
				CreateObject("DataConnectionSupport");
			using (IDbConnection connection = dataConnectionSupport.CreateIDbConnection())
			{
				connection.ConnectionString = connectionString;
				connection.Open();
			}
			ServiceManager.Messages.ShowMessage(this, CommonServicesSR.SuccessfullyConnected);
		}
		catch (Exception ex)
		{
			ServiceManager.Messages.ShowError(this, ex);
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
	}

	private void lbxPager_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
	{
		Brush brush = e.Appearance.GetBackBrush(e.Cache);
		Rectangle r = e.Bounds;

		e.Graphics.FillRectangle(brush, r);

		string text = lbxPager.Items[e.Index] as string;

		int imageIndex = e.Index;
		// Without a loaded editor, items 1 and 2 use the discolored images 3 and 4, while item 0
		// stays as it is.
		if (!winUtilsLoaded)
			if (imageIndex != 0)
				imageIndex += 2;

		// Draw an icon
		Image image = imageList1.Images[imageIndex];
		// Centers the icon and lifts it 4 pixels; with 76x76 bounds and a 48x48 image, x is offset
		// 14 and y is offset 10.
		int x = r.X + (e.Bounds.Width - image.Width) / 2;
		int y = r.Y + (e.Bounds.Height - image.Height) / 2 - 4;
		e.Graphics.DrawImageUnscaled(image, x, y);

		// Draw a text under it
		r = new Rectangle(r.X, r.Y, r.Width, r.Height - 4);
		brush = e.Appearance.GetForeBrush(e.Cache);
		using (StringFormat sf = new StringFormat())
		{
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Far;
			e.Cache.DrawString(text, e.Appearance.Font, 
				brush, r, sf);
		}
		e.Handled = true;
	}

	private void lbxPager_KeyDown(object sender, KeyEventArgs e)
	{
		switch (e.KeyCode)
		{
			case Keys.Up:
			case Keys.Down:
				// Up and Down move one page only within range; the other navigation keys below are
				// swallowed.
				int i = (e.KeyCode == Keys.Up ? lbxPager.SelectedIndex - 1 : lbxPager.SelectedIndex + 1);
				if (i > -1 && i < lbxPager.Items.Count)
					lbxPager.SetSelected(i, true);
				e.Handled = true;
				break;
			case Keys.PageDown:
			case Keys.PageUp:
			case Keys.End:
			case Keys.Home:
			case Keys.Left:
			case Keys.Right:
				e.Handled = true;
				break;
		}

	}

	private void lbxPager_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Pager items and tab pages share one order, so one index serves both.
		if (tabControl.SelectedTabPageIndex != lbxPager.SelectedIndex)
			tabControl.SelectedTabPageIndex = lbxPager.SelectedIndex;
	}

	private void tabControl_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
	{
		// Testing is possible only past the Data Source page.
		this.TestConnectionButton.Enabled = tabControl.SelectedTabPage != this.tpDataSource;
		if (this.tabControl.SelectedTabPage.Controls.Count > 0)
			this.tabControl.SelectedTabPage.SelectNextControl(
				this.tabControl.SelectedTabPage.Controls[0], true, true, true, true);

		if (tabControl.SelectedTabPage == this.tpAll)
		{
			// The grid is rebound each time Parameters is shown, so it reflects the current
			// editor's connection string.
			propertyGrid.SelectedObject = dataconnection.ConnectionString;
			this.propertyGrid.Refresh();
		}
	}

	private void tabControl_SelectedPageChanging(object sender, DevExpress.XtraTab.TabPageChangingEventArgs e)
	{
		// Without a loaded editor, any page other than Data Source is refused by switching back to
		// Data Source.
		if (e.Page != this.tpDataSource && dataconnection == null)
			this.tabControl.SelectedTabPage = this.tpDataSource;
	}

	/// <summary>
	/// Error from SetCurrentProvider waiting for the form to become visible; set to null once
	/// reported.
	/// </summary>
	Exception showException = null;
	#endregion
}
