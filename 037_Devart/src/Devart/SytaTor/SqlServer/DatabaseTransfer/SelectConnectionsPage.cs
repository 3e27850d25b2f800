/*
 * A wizard page lets the user pick the source and target connections for a database transfer and
 * keeps the choices in TransferWizard.TransferInfo. It checks both servers and shows a warning
 * under each side that fails. The constructor wires one presenter to each DestinationControl and
 * hooks up the template events. LoadStateInternal fills the controls from TransferInfo on reload,
 * opens or pings each connection, and then validates. The PropertyChanged handlers write the
 * user's changes back into TransferInfo and drop cached data tied to the old server. SaveState
 * turns the wizard's SelectedDatabases into Copy operations, and the loading flag silences
 * modification marking and validation while the page sets its own controls.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.Controls;
using Devart.Shell.Controls;
using Devart.Shell.Wizard;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// Class that represents a page in the wizard which is used 
  /// to select source and target connections for the transfer. 
  /// </summary>
  class SelectConnectionsPage : WizardPage
  {
    #region Constructors

    /// <summary>
    /// Creates page. 
    /// </summary>
    /// <param name="wizard">Wizard that uses this page. </param>
    public SelectConnectionsPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
      InitializeStrings();

      sourceGroupControl.Text = GlossaryRes.Source;
      targetGroupControl.Text = GlossaryRes.Target;

      // The page only works inside a TransferWizard, since this cast throws for any other wizard.
      // Each destination control gets its own presenter, resolved from the container for the
      // wizard's Provider, and the Provider also serves as that control's data connection manager.
      transferWizard = (TransferWizard)Wizard;
      sourceDestinationControl.DestinationPresenter = ServiceManager.GetContainer(transferWizard.Provider).Resolve<IDestinationPresenter>();
      sourceDestinationControl.SetProperty(DestinationProperty.DataConnectionManager, transferWizard.Provider);
      targetDestinationControl.DestinationPresenter = ServiceManager.GetContainer(transferWizard.Provider).Resolve<IDestinationPresenter>();
      targetDestinationControl.SetProperty(DestinationProperty.DataConnectionManager, transferWizard.Provider);

      // The wizard handles loading a template, while picking one from the list reloads this page
      // through SelectTemplate.
      loadProjectControl.LoadTemplate += transferWizard.LoadTemplate;
      loadProjectControl.SelectTemplate += SelectTemplate;

      // The warning labels and the three buttons share the service image list, so the image
      // indexes set below refer to that list.
      this.lbWarningTextTarget.Appearance.ImageList = this.lbWarningTextSource.Appearance.ImageList
        = btCopySourceToTarget.ImageList = btCopyTargetToSource.ImageList
        = btSwapDestinations.ImageList = ServiceManager.Images.ImageList;

      this.lbWarningTextSource.Appearance.ImageIndex =
        this.lbWarningTextTarget.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(20);
      btCopySourceToTarget.ImageIndex = ServiceManager.Images.GetImageIndex(53);
      btSwapDestinations.ImageIndex = ServiceManager.Images.GetImageIndex(819);
      btCopyTargetToSource.ImageIndex = ServiceManager.Images.GetImageIndex(52);
      toolTip.SetToolTip(btCopySourceToTarget, SR.SourceTargetControl_CopySourceToTargetHint);
      toolTip.SetToolTip(btSwapDestinations, SR.SourceTargetControl_ChangeDestinationsHint);
      toolTip.SetToolTip(btCopyTargetToSource, SR.SourceTargetControl_CopyTargetToSourceHint);

      // Both copy buttons take the best width of the source-to-target button, so the two sides
      // stay the same size.
      btCopySourceToTarget.Width = btCopyTargetToSource.Width = btCopySourceToTarget.CalcBestSize().Width;
    }
    #endregion

    #region PageWizard members

    /// <summary>
    /// Every assignment refreshes the wizard buttons, so each of the two writes in ValidatePage
    /// triggers an update.
    /// </summary>
    protected override bool CanContinue
    {
      get
      {
        return canContinue;
      }
      set
      {
        canContinue = value;
        UpdateButtons();
      }
    }

    /// <summary>
    /// The database list is cleared only when the source connection differs from
    /// internalSourceConnection, which LoadStateInternal records at reload. Otherwise the sorted
    /// SelectedDatabases are appended to the existing entries. SelectedDatabases is then set to
    /// null so that a later SaveState adds nothing further.
    /// </summary>
    public override void SaveState()
    {
      base.SaveState();

      if (internalSourceConnection != transferWizard.TransferInfo.SourceConnection)
      {
        transferWizard.TransferInfo.Databases.Clear();
      }

      if (transferWizard.SelectedDatabases != null)
      {
        transferWizard.SelectedDatabases.Sort();

        foreach (string databaseName in transferWizard.SelectedDatabases)
        {
          transferWizard.TransferInfo.Databases.Add(new DatabaseOperationInfo
          {
            DatabaseName = databaseName,
            Operation = TransferOperationTypes.Copy
          });
        }

        transferWizard.SelectedDatabases = null;
      }
      // Whenever IsSameServer is set, the source proxy, source proxy account and shared folder are
      // reset to null.
      if (transferWizard.IsSameServer)
      {
        transferWizard.TransferInfo.SourceOperatingSystemProxy = null;
        transferWizard.TransferInfo.SourceProxyAccount = null;
        transferWizard.TransferInfo.SharedFolder = null;
      }
    }

    #endregion

    /// <summary>
    /// Both warnings are hidden first, so only messages from this run stay visible. Any closed
    /// connection is opened. If the opening is cancelled, the page cannot continue and no checks
    /// run. The non-short-circuit &amp; runs both checks, so when source and target both fail, both
    /// labels show and CanContinue ends false.
    /// </summary>
    public bool ValidatePage()
    {
      ShowWarning(string.Empty, lbWarningTextSource);
      ShowWarning(string.Empty, lbWarningTextTarget);

      try
      {
        if (transferWizard.TransferInfo.SourceConnection != null && !transferWizard.TransferInfo.SourceConnection.IsOpen)
        {
          transferWizard.TransferInfo.SourceConnection.Open();
        }
        if (transferWizard.TransferInfo.TargetConnection != null && !transferWizard.TransferInfo.TargetConnection.IsOpen)
        {
          transferWizard.TransferInfo.TargetConnection.Open();
        }
      }
      catch (OperationCanceledException)
      {
        CanContinue = false;
        return false;
      }

      CanContinue = ValidateSource();
      CanContinue = CanContinue & ValidateTarget();

      return CanContinue;
    }

    /// <summary>
    /// The loading flag stays true for the whole call, so handlers fired by SetProperty neither
    /// mark the wizard modified nor re-validate. After a reload, each connection is checked, and a
    /// DbException leaves it null. That null result is stored back into TransferInfo and the
    /// control is refreshed to match. internalSourceConnection records the checked source for the
    /// comparison in SaveState.
    /// </summary>
    protected override void LoadStateInternal(bool reload)
    {
      loading = true;

      try
      {
        base.LoadStateInternal(reload);

        if (reload)
        {
          loadProjectControl.LoadTemplateList(transferWizard.CustomTemplates.ItemList);

          sourceDestinationControl.InitializeConnections();
          targetDestinationControl.InitializeConnections();

          UpdateSourceConnection();
          UpdateTargetConnection();

          IDataConnectionSupport connection = transferWizard.TransferInfo.SourceConnection;
          try
          {
            CheckConnection(ref connection);
          }
          catch (OperationCanceledException ex)
          {
            // Cancelling the source check clears both controls and rethrows before the target is
            // checked. The outer catch then re-validates and rethrows, and finally resets loading.
            this.sourceDestinationControl.SetProperty(DestinationProperty.DataConnection, null);
            this.targetDestinationControl.SetProperty(DestinationProperty.DataConnection, null);
            throw ex;
          }
          transferWizard.TransferInfo.SourceConnection = connection;
          internalSourceConnection = transferWizard.TransferInfo.SourceConnection;
          UpdateSourceConnection();

          connection = transferWizard.TransferInfo.TargetConnection;
          try
          {
            CheckConnection(ref connection);
          }
          catch (OperationCanceledException ex)
          {
            // Cancelling the target check clears only the target control, because the source has
            // already passed its check.
            this.targetDestinationControl.SetProperty(DestinationProperty.DataConnection, null);
            throw ex;
          }
          transferWizard.TransferInfo.TargetConnection = connection;
          UpdateTargetConnection();

          UpdateButtons();

          // Validation runs last, so the warnings reflect the connections as they stand after
          // checking.
          ValidatePage();
        }
      }
      catch (OperationCanceledException e)
      {
        ValidatePage();
        throw e;
      }
      finally
      {
        loading = false;
      }
    }

    /// <summary>
    /// The control shows the DataConnection behind TransferInfo's source connection, or nothing
    /// when it is null.
    /// </summary>
    private void UpdateSourceConnection()
    {
      if (transferWizard.TransferInfo.SourceConnection != null)
      {
        this.sourceDestinationControl.SetProperty(DestinationProperty.DataConnection,
          transferWizard.TransferInfo.SourceConnection.DataConnection);
      }
      else
      {
        this.sourceDestinationControl.SetProperty(DestinationProperty.DataConnection, null);
      }
    }

    /// <summary>
    /// This mirrors UpdateSourceConnection for the target side.
    /// </summary>
    private void UpdateTargetConnection()
    {
      if (transferWizard.TransferInfo.TargetConnection != null)
      {
        this.targetDestinationControl.SetProperty(DestinationProperty.DataConnection,
          transferWizard.TransferInfo.TargetConnection.DataConnection);
      }
      else
      {
        this.targetDestinationControl.SetProperty(DestinationProperty.DataConnection, null);
      }
    }

    /// <summary>
    /// The page is set to reload on the next LoadState, so the template's connections are read
    /// again. The template text is set after LoadState.
    /// </summary>
    private void SelectTemplate(string template)
    {
      NextTimeReload();
      LoadState();
      loadProjectControl.TemplateText = template;
    }

    /// <summary>
    /// A null or empty text hides the label, and any other text is shown in it.
    /// </summary>
    private void ShowWarning(string text, LabelControl lbControl)
    {
      if (string.IsNullOrEmpty(text))
      {
        lbControl.Visible = false;
      }
      else
      {
        lbControl.Text = text;
        lbControl.Visible = true;
      }
    }

    /// <summary>
    /// The connection is passed by ref so that a DbException can replace the caller's variable with
    /// null after the error is shown. Other exceptions, including OperationCanceledException, pass
    /// through unchanged, and a null connection is left as is.
    /// </summary>
    private void CheckConnection(ref IDataConnectionSupport connection)
    {
      try
      {
        if (connection != null)
        {
          // A closed connection lends a closed link, which no ping can use: it is opened instead (as SchemaWizard's CheckConnection does).
          if (!connection.IsOpen)
            connection.Open();
          else
            connection.Ping();
        }
      }
      catch (DbException ex)
      {
        connection = null;
        ServiceManager.Messages.ShowError(this, ex);
      }
    }

    #region ComponentDesigner generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components;
    private ToolTip toolTip;

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.tlpSourceTargetLayout = new System.Windows.Forms.TableLayoutPanel();
      this.sourceGroupControl = new DevExpress.XtraEditors.GroupControl();
      this.sourceDestinationControl = new Devart.SytaTor.Controls.DestinationControl();
      this.targetGroupControl = new DevExpress.XtraEditors.GroupControl();
      this.targetDestinationControl = new Devart.SytaTor.Controls.DestinationControl();
      this.tlpButtonsLayout = new System.Windows.Forms.TableLayoutPanel();
      this.btCopySourceToTarget = new DevExpress.XtraEditors.SimpleButton();
      this.btSwapDestinations = new DevExpress.XtraEditors.SimpleButton();
      this.btCopyTargetToSource = new DevExpress.XtraEditors.SimpleButton();
      this.lbWarningTextSource = new DevExpress.XtraEditors.LabelControl();
      this.lbWarningTextTarget = new DevExpress.XtraEditors.LabelControl();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.loadProjectControl = new Devart.SytaTor.Controls.LoadProjectControl();
      this.tlpSourceTargetLayout.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sourceGroupControl)).BeginInit();
      this.sourceGroupControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.targetGroupControl)).BeginInit();
      this.targetGroupControl.SuspendLayout();
      this.tlpButtonsLayout.SuspendLayout();
      this.SuspendLayout();
      // 
      // tlpSourceTargetLayout
      // 
      this.tlpSourceTargetLayout.AutoSize = true;
      this.tlpSourceTargetLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpSourceTargetLayout.ColumnCount = 2;
      this.tlpSourceTargetLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tlpSourceTargetLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tlpSourceTargetLayout.Controls.Add(this.sourceGroupControl, 0, 0);
      this.tlpSourceTargetLayout.Controls.Add(this.targetGroupControl, 1, 0);
      this.tlpSourceTargetLayout.Controls.Add(this.tlpButtonsLayout, 0, 1);
      this.tlpSourceTargetLayout.Controls.Add(this.lbWarningTextSource, 0, 2);
      this.tlpSourceTargetLayout.Controls.Add(this.lbWarningTextTarget, 1, 2);
      this.tlpSourceTargetLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpSourceTargetLayout.Location = new System.Drawing.Point(8, 79);
      this.tlpSourceTargetLayout.Margin = new System.Windows.Forms.Padding(0);
      this.tlpSourceTargetLayout.Name = "tlpSourceTargetLayout";
      this.tlpSourceTargetLayout.RowCount = 3;
      this.tlpSourceTargetLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpSourceTargetLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpSourceTargetLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpSourceTargetLayout.Size = new System.Drawing.Size(598, 198);
      this.tlpSourceTargetLayout.TabIndex = 0;
      // 
      // sourceGroupControl
      // 
      this.sourceGroupControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.sourceGroupControl.AutoSize = true;
      this.sourceGroupControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.sourceGroupControl.Controls.Add(this.sourceDestinationControl);
      this.sourceGroupControl.Location = new System.Drawing.Point(0, 0);
      this.sourceGroupControl.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
      this.sourceGroupControl.Name = "sourceGroupControl";
      this.sourceGroupControl.Padding = new System.Windows.Forms.Padding(8);
      this.sourceGroupControl.Size = new System.Drawing.Size(295, 128);
      this.sourceGroupControl.TabIndex = 0;
      // 
      // sourceDestinationControl
      // 
      this.sourceDestinationControl.AutoHeight = true;
      this.sourceDestinationControl.AutoSize = true;
      this.sourceDestinationControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.sourceDestinationControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.sourceDestinationControl.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.sourceDestinationControl.Location = new System.Drawing.Point(10, 29);
      this.sourceDestinationControl.Margin = new System.Windows.Forms.Padding(0);
      this.sourceDestinationControl.Name = "sourceDestinationControl";
      this.sourceDestinationControl.ScaleControls = true;
      this.sourceDestinationControl.ShowConnectionButtons = true;
      this.sourceDestinationControl.ShowServerVersion = true;
      this.sourceDestinationControl.Size = new System.Drawing.Size(275, 89);
      this.sourceDestinationControl.TabIndex = 0;
      this.sourceDestinationControl.UseCustomActiveControlTracking = false;
      this.sourceDestinationControl.PropertyChanged += new System.EventHandler<PropertyChangedEventArgs<DestinationProperty>>(this.sourceDestinationControl_PropertyChanged);
      // 
      // targetGroupControl
      // 
      this.targetGroupControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.targetGroupControl.AutoSize = true;
      this.targetGroupControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.targetGroupControl.Controls.Add(this.targetDestinationControl);
      this.targetGroupControl.Location = new System.Drawing.Point(303, 0);
      this.targetGroupControl.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
      this.targetGroupControl.Name = "targetGroupControl";
      this.targetGroupControl.Padding = new System.Windows.Forms.Padding(8);
      this.targetGroupControl.Size = new System.Drawing.Size(295, 128);
      this.targetGroupControl.TabIndex = 1;
      // 
      // targetDestinationControl
      // 
      this.targetDestinationControl.AutoHeight = true;
      this.targetDestinationControl.AutoSize = true;
      this.targetDestinationControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.targetDestinationControl.Dock = System.Windows.Forms.DockStyle.Top;
      this.targetDestinationControl.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.targetDestinationControl.Location = new System.Drawing.Point(10, 29);
      this.targetDestinationControl.Margin = new System.Windows.Forms.Padding(0);
      this.targetDestinationControl.Name = "targetDestinationControl";
      this.targetDestinationControl.ScaleControls = true;
      this.targetDestinationControl.ShowConnectionButtons = true;
      this.targetDestinationControl.ShowServerVersion = true;
      this.targetDestinationControl.Size = new System.Drawing.Size(275, 89);
      this.targetDestinationControl.TabIndex = 0;
      this.targetDestinationControl.UseCustomActiveControlTracking = false;
      this.targetDestinationControl.PropertyChanged += new System.EventHandler<PropertyChangedEventArgs<DestinationProperty>>(this.targetDestinationControl_PropertyChanged);
      // 
      // tlpButtonsLayout
      // 
      this.tlpButtonsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.tlpButtonsLayout.AutoSize = true;
      this.tlpButtonsLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpButtonsLayout.ColumnCount = 4;
      this.tlpSourceTargetLayout.SetColumnSpan(this.tlpButtonsLayout, 2);
      this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
      this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tlpButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
      this.tlpButtonsLayout.Controls.Add(this.btSwapDestinations, 1, 0);
      this.tlpButtonsLayout.Controls.Add(this.btCopyTargetToSource, 3, 0);
      this.tlpButtonsLayout.Controls.Add(this.btCopySourceToTarget, 0, 0);
      this.tlpButtonsLayout.Location = new System.Drawing.Point(0, 128);
      this.tlpButtonsLayout.Margin = new System.Windows.Forms.Padding(0);
      this.tlpButtonsLayout.Name = "tlpButtonsLayout";
      this.tlpButtonsLayout.RowCount = 1;
      this.tlpButtonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtonsLayout.Size = new System.Drawing.Size(598, 38);
      this.tlpButtonsLayout.TabIndex = 2;
      // 
      // btCopySourceToTarget
      // 
      this.btCopySourceToTarget.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.btCopySourceToTarget.Enabled = false;
      this.btCopySourceToTarget.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
      this.btCopySourceToTarget.Location = new System.Drawing.Point(214, 8);
      this.btCopySourceToTarget.Margin = new System.Windows.Forms.Padding(0);
      this.btCopySourceToTarget.Name = "btCopySourceToTarget";
      this.btCopySourceToTarget.Size = new System.Drawing.Size(60, 24);
      this.btCopySourceToTarget.TabIndex = 4;
      this.btCopySourceToTarget.Text = "C&opy";
      this.btCopySourceToTarget.Click += new System.EventHandler(this.CopyConnection_Click);
      // 
      // btSwapDestinations
      // 
      this.btSwapDestinations.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.btSwapDestinations.Enabled = false;
      this.tlpButtonsLayout.SetColumnSpan(this.btSwapDestinations, 2);
      this.btSwapDestinations.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.btSwapDestinations.Location = new System.Drawing.Point(282, 8);
      this.btSwapDestinations.Margin = new System.Windows.Forms.Padding(8);
      this.btSwapDestinations.Name = "btSwapDestinations";
      this.btSwapDestinations.Size = new System.Drawing.Size(34, 24);
      this.btSwapDestinations.TabIndex = 2;
      this.btSwapDestinations.Click += new System.EventHandler(this.SwapConnections_Click);
      // 
      // btCopyTargetToSource
      // 
      this.btCopyTargetToSource.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.btCopyTargetToSource.Enabled = false;
      this.btCopyTargetToSource.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleRight;
      this.btCopyTargetToSource.Location = new System.Drawing.Point(324, 8);
      this.btCopyTargetToSource.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
      this.btCopyTargetToSource.Name = "btCopyTargetToSource";
      this.btCopyTargetToSource.Size = new System.Drawing.Size(60, 24);
      this.btCopyTargetToSource.TabIndex = 3;
      this.btCopyTargetToSource.Text = "Cop&y";
      this.btCopyTargetToSource.Click += new System.EventHandler(this.CopyConnection_Click);
      // 
      // lbWarningTextSource
      // 
      this.lbWarningTextSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lbWarningTextSource.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      this.lbWarningTextSource.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.lbWarningTextSource.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbWarningTextSource.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
      this.lbWarningTextSource.Location = new System.Drawing.Point(4, 182);
      this.lbWarningTextSource.Margin = new System.Windows.Forms.Padding(4, 16, 4, 4);
      this.lbWarningTextSource.Name = "lbWarningTextSource";
      this.lbWarningTextSource.Size = new System.Drawing.Size(291, 0);
      this.lbWarningTextSource.TabIndex = 3;
      this.lbWarningTextSource.Visible = false;
      // 
      // lbWarningTextTarget
      // 
      this.lbWarningTextTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lbWarningTextTarget.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      this.lbWarningTextTarget.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.lbWarningTextTarget.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbWarningTextTarget.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
      this.lbWarningTextTarget.Location = new System.Drawing.Point(303, 182);
      this.lbWarningTextTarget.Margin = new System.Windows.Forms.Padding(4, 16, 4, 4);
      this.lbWarningTextTarget.Name = "lbWarningTextTarget";
      this.lbWarningTextTarget.Size = new System.Drawing.Size(291, 0);
      this.lbWarningTextTarget.TabIndex = 4;
      this.lbWarningTextTarget.Visible = false;
      // 
      // toolTip
      // 
      this.toolTip.AutomaticDelay = 3000;
      this.toolTip.AutoPopDelay = 3000;
      this.toolTip.InitialDelay = 700;
      this.toolTip.ReshowDelay = 700;
      // 
      // loadProjectControl
      // 
      this.loadProjectControl.AutoSize = true;
      this.loadProjectControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.loadProjectControl.Dock = System.Windows.Forms.DockStyle.Top;
      this.loadProjectControl.Location = new System.Drawing.Point(8, 8);
      this.loadProjectControl.Margin = new System.Windows.Forms.Padding(0);
      this.loadProjectControl.Name = "loadProjectControl";
      this.loadProjectControl.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.loadProjectControl.Size = new System.Drawing.Size(598, 71);
      this.loadProjectControl.TabIndex = 1;
      this.loadProjectControl.TemplateText = "No project loaded";
      // 
      // SelectConnectionsPage
      // 
      this.Controls.Add(this.tlpSourceTargetLayout);
      this.Controls.Add(this.loadProjectControl);
      this.Location = new System.Drawing.Point(0, 0);
      this.Name = "SelectConnectionsPage";
      this.Padding = new System.Windows.Forms.Padding(8);
      this.Size = new System.Drawing.Size(614, 285);
      this.tlpSourceTargetLayout.ResumeLayout(false);
      this.tlpSourceTargetLayout.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sourceGroupControl)).EndInit();
      this.sourceGroupControl.ResumeLayout(false);
      this.sourceGroupControl.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.targetGroupControl)).EndInit();
      this.targetGroupControl.ResumeLayout(false);
      this.targetGroupControl.PerformLayout();
      this.tlpButtonsLayout.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// This runs after InitializeComponent, so these resource strings overwrite the designer's
    /// button texts.
    /// </summary>
    private void InitializeStrings()
    {
      this.btCopySourceToTarget.Text = MsSqlRes.SelectConnectionsPage_btCopySourceToTarget_Text;
      this.btCopyTargetToSource.Text = MsSqlRes.SelectConnectionsPage_btCopyTargetToSource_Text;
    }

    #region Private members

    #region Variables

    TransferWizard transferWizard;
    SytaTor.Controls.LoadProjectControl loadProjectControl;
    System.Windows.Forms.TableLayoutPanel tlpSourceTargetLayout;
    System.Windows.Forms.TableLayoutPanel tlpButtonsLayout;
    DevExpress.XtraEditors.GroupControl sourceGroupControl;
    DevExpress.XtraEditors.GroupControl targetGroupControl;
    SytaTor.Controls.DestinationControl sourceDestinationControl;
    SytaTor.Controls.DestinationControl targetDestinationControl;
    DevExpress.XtraEditors.LabelControl lbWarningTextSource;
    DevExpress.XtraEditors.LabelControl lbWarningTextTarget;
    DevExpress.XtraEditors.SimpleButton btSwapDestinations;
    DevExpress.XtraEditors.SimpleButton btCopySourceToTarget;
    DevExpress.XtraEditors.SimpleButton btCopyTargetToSource;

    /// <summary>
    /// loading is true only during LoadStateInternal, canContinue backs CanContinue, and
    /// internalSourceConnection holds the source connection as of the last reload.
    /// </summary>
    bool loading;
    bool canContinue;
    IDataConnectionSupport internalSourceConnection;
    #endregion

    #region Events handlers

    /// <summary>
    /// The order is: buttons, then SetModified (skipped while loading), then ChangeSequence
    /// (always), then ValidatePage (skipped while loading). Swapping is possible while at least one
    /// side has a connection.
    /// </summary>
    private void OnConnectionChanged()
    {
      UpdateButtons();
      if (!loading)
      {
        transferWizard.SetModified();
      }
      transferWizard.ChangeSequence();
      if (!loading)
      {
        ValidatePage();
      }
      btSwapDestinations.Enabled = transferWizard.TransferInfo.SourceConnection != null
        || transferWizard.TransferInfo.TargetConnection != null;
    }

    /// <summary>
    /// Only changes to the DataConnection property matter here, and TransferInfo stores the chosen
    /// connection's ConnectionSupport. Outside loading, the per-database source info, source proxy
    /// settings and shared folder are reset, because they described the previous server. This reset
    /// happens after OnConnectionChanged has already validated.
    /// </summary>
    private void sourceDestinationControl_PropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
    {
      if (e.PropertyId == DestinationProperty.DataConnection)
      {
        var connection = (IDataConnection)sourceDestinationControl.GetProperty(e.PropertyId);
        btCopySourceToTarget.Enabled = connection != null;
        if (connection == null)
        {
          transferWizard.TransferInfo.SourceConnection = null;
          btCopySourceToTarget.Enabled = false;
        }
        else
        {
          transferWizard.TransferInfo.SourceConnection = connection.ConnectionSupport;
          btCopySourceToTarget.Enabled = true;
        }
        OnConnectionChanged();
        if (!loading)
        {
          transferWizard.TransferInfo.Databases.ForEach(doi => doi.SourceDatabaseInfo = null);
          transferWizard.TransferInfo.SourceOperatingSystemProxy = null;
          transferWizard.TransferInfo.SourceProxyAccount = null;
          transferWizard.TransferInfo.SharedFolder = null;
        }
      }
    }

    /// <summary>
    /// This mirrors the source handler, but a target change leaves SharedFolder in place.
    /// </summary>
    private void targetDestinationControl_PropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
    {
      if (e.PropertyId == DestinationProperty.DataConnection)
      {
        var connection = (IDataConnection)targetDestinationControl.GetProperty(e.PropertyId);
        if (connection == null)
        {
          transferWizard.TransferInfo.TargetConnection = null;
          btCopyTargetToSource.Enabled = false;
        }
        else
        {
          transferWizard.TransferInfo.TargetConnection = connection.ConnectionSupport;
          btCopyTargetToSource.Enabled = true;
        }
        OnConnectionChanged();
        if (!loading)
        {
          transferWizard.TransferInfo.Databases.ForEach(doi => doi.TargetDatabaseInfo = null);
          transferWizard.TransferInfo.TargetOperatingSystemProxy = null;
          transferWizard.TransferInfo.TargetProxyAccount = null;
        }
      }
    }

    #endregion

    #region Check

    /// <summary>
    /// A failed source check shows its message under the source column.
    /// </summary>
    private bool ValidateSource()
    {
      string errorMessage;
      if (!CheckSourceConnection(transferWizard.SourceConnectionSupport, out errorMessage))
      {
        ShowWarning(errorMessage, lbWarningTextSource);
        return false;
      }
      return true;
    }

    /// <summary>
    /// A failed target check shows its message under the target column. The target is checked
    /// against the source's server version.
    /// </summary>
    private bool ValidateTarget()
    {
      string errorMessage;
      if (!CheckTargetConnection(transferWizard.TransferInfo.SourceConnection,
        transferWizard.TransferInfo.TargetConnection, out errorMessage))
      {
        ShowWarning(errorMessage, lbWarningTextTarget);
        return false;
      }
      return true;
    }

    /// <summary>
    /// A missing source passes, since nothing has been chosen yet. Servers whose IsSqlAzure
    /// property is true are rejected, as are those with a version number below 9000000. Only when a
    /// target exists is IsSameServer recomputed as a side effect. For different servers, the agent
    /// must also be running on the source. If both sides are on one server, the agent is not
    /// checked here.
    /// </summary>
    private bool CheckSourceConnection(IDataConnectionSupport connectionSupport, out string errorMessage)
    {
      errorMessage = null;

      if (connectionSupport == null)
      {
        return true;
      }

      if ((bool)connectionSupport.ServerInformation.GetProperty("IsSqlAzure"))
      {
        errorMessage = string.Format(MsSqlSR.DatabaseTransferError_ServerIsAzure, GlossaryRes.Source);
        return false;
      }

      if (connectionSupport.ServerInformation.ServerVersionNumber < 9000000)
      {
        errorMessage = string.Format(MsSqlSR.DatabaseTransferError_ServerNotSupported, GlossaryRes.Source);
        return false;
      }

      if(transferWizard.TargetConnectionSupport != null)
      {
        transferWizard.IsSameServer = TransferWizard.CheckIsSameServer(
          transferWizard.SourceConnectionSupport,
          transferWizard.TargetConnectionSupport);
        if (!transferWizard.IsSameServer && !ServiceAgent.IsRunning(connectionSupport))
        {
          errorMessage = MsSqlSR.DatabaseTransferError_SqlAgentNotRunningOnSource;
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// A missing target passes. With no source, the version to beat is -1, so any target passes
    /// that comparison. With a source at 11000000 and a target at 10500000, the invalid-version
    /// message is returned. After that come engine number 4, IsSqlAzure, the 9000000 threshold and
    /// the agent, and the first failure's message wins.
    /// </summary>
    private bool CheckTargetConnection(IDataConnectionSupport sourceConnectionSupport,
      IDataConnectionSupport targetConnectionSupport, out string errorMessage)
    {
      errorMessage = null;

      if (targetConnectionSupport == null)
      {
        return true;
      }

      int version = sourceConnectionSupport == null
        ? -1 : sourceConnectionSupport.ServerInformation.ServerVersionNumber;

      if (targetConnectionSupport.ServerInformation.ServerVersionNumber < version)
      {
        errorMessage = MsSqlSR.DatabaseTransferError_InvalidTargetServerVersion;
        return false;
      }

      if ((int)targetConnectionSupport.ServerInformation.GetProperty("ServerEngineNumber") == 4)
      {
        errorMessage = MsSqlSR.DatabaseTransferError_TargetServerIsExpress;
        return false;
      }
 
      if ((bool)targetConnectionSupport.ServerInformation.GetProperty("IsSqlAzure"))
      {
        errorMessage = string.Format(MsSqlSR.DatabaseTransferError_ServerIsAzure, GlossaryRes.Target);
        return false;
      }

      if (targetConnectionSupport.ServerInformation.ServerVersionNumber < 9000000)
      {
        errorMessage = string.Format(MsSqlSR.DatabaseTransferError_ServerNotSupported, GlossaryRes.Target);
        return false;
      }

      if (!ServiceAgent.IsRunning(targetConnectionSupport))
      {
        errorMessage = MsSqlSR.DatabaseTransferError_SqlAgentNotRunningOnTarget;
        return false;
      }

      return true;
    }
    #endregion

    #region UI events handlers

    /// <summary>
    /// Both selections are read before either control is changed, so the target still receives the
    /// original source. Each control's list is re-initialized before its selection is set.
    /// </summary>
    private void SwapConnections_Click(object sender, EventArgs e)
    {
      var sourceConnection = sourceDestinationControl.GetProperty(DestinationProperty.DataConnection)
        as IDataConnection;
      var targetConnection = targetDestinationControl.GetProperty(DestinationProperty.DataConnection)
        as IDataConnection;
      sourceDestinationControl.InitializeConnections();
      sourceDestinationControl.SetProperty(DestinationProperty.DataConnection, targetConnection);
      targetDestinationControl.InitializeConnections();
      targetDestinationControl.SetProperty(DestinationProperty.DataConnection, sourceConnection);
    }

    /// <summary>
    /// One handler serves both copy buttons, and the sender decides the direction. The same
    /// IDataConnection object then becomes the selection on both sides.
    /// </summary>
    private void CopyConnection_Click(object sender, EventArgs e)
    {
      IDataConnection connection;
      if (sender == btCopySourceToTarget)
      {
        connection = (IDataConnection)sourceDestinationControl.GetProperty(DestinationProperty.DataConnection);
        targetDestinationControl.InitializeConnections();
        targetDestinationControl.SetProperty(DestinationProperty.DataConnection, connection);
      }
      else
      {
        connection = (IDataConnection)targetDestinationControl.GetProperty(DestinationProperty.DataConnection);
        sourceDestinationControl.InitializeConnections();
        sourceDestinationControl.SetProperty(DestinationProperty.DataConnection, connection);
      }
    }
    #endregion

    #endregion
  }
}
