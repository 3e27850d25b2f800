/*
 * Two options pages built on the shared document page, one for database object editors and one for
 * SQL documents. Each page adds a checkbox panel under the inherited controls. LoadToControls
 * fills every control from the open "Document" option group. ApplyChanges writes the values back
 * and then commits the group. The object editor page stores both pin settings inverted, and its
 * source-object pin box can only be edited while the default pin box is checked.
 */
using System;
using Devart.Shell.Controls;
using System.Windows.Forms;
using Devart.Shell.Utils;
using Devart.SytaTor.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel.Composition;


namespace Devart.SytaTor
{
  public class EnvDbObjectDocumentsOptions : EnvDocumentsOptions
  {
    private DevExpress.XtraEditors.CheckEdit chkShowTableDataView;
    protected DevExpress.XtraEditors.CheckEdit chkUseTransactions;
    private DevExpress.XtraEditors.CheckEdit chkShowOutputParams;
    protected DevExpress.XtraEditors.CheckEdit chkStopOnError;
    protected DevExpress.XtraEditors.CheckEdit chkPinDocumentsByDefault;
    protected DevExpress.XtraEditors.CheckEdit chkPinDocumentsDbSourceObject;
    private System.Windows.Forms.TableLayoutPanel tlpCheckboxesPanel;

    [System.Diagnostics.DebuggerNonUserCode]
    private void InitializeComponent()
    {
	    this.chkShowTableDataView = new DevExpress.XtraEditors.CheckEdit();
	    this.chkUseTransactions = new DevExpress.XtraEditors.CheckEdit();
	    this.chkShowOutputParams = new DevExpress.XtraEditors.CheckEdit();
	    this.chkStopOnError = new DevExpress.XtraEditors.CheckEdit();
	    this.chkPinDocumentsByDefault = new DevExpress.XtraEditors.CheckEdit();
	    this.chkPinDocumentsDbSourceObject = new DevExpress.XtraEditors.CheckEdit();
	    this.tlpCheckboxesPanel = new System.Windows.Forms.TableLayoutPanel();
	    this.tlpCheckboxesPanel.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // chkStopOnError
	    // 
	    this.chkStopOnError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
	    this.chkStopOnError.Properties.AutoWidth = true;
	    this.chkStopOnError.Name = "chkStopOnError";
	    this.chkStopOnError.TabIndex = 28;
	    this.chkStopOnError.Text = "Stop script &execution on the first error";
	    // 
	    // chkPinDocumentsByDefault
	    // 
	    this.chkPinDocumentsByDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
	    this.chkPinDocumentsByDefault.Properties.AutoWidth = true;
	    this.chkPinDocumentsByDefault.Name = "chkPinDocumentsByDefault";
	    this.chkPinDocumentsByDefault.TabIndex = 29;
	    this.chkPinDocumentsByDefault.CheckedChanged += new System.EventHandler(this.CheckEdit1_CheckedChanged);
	    this.chkPinDocumentsByDefault.Text = "&Open object editors in the same window";
	    // 
	    // chkPinDocumentsDbSourceObject
	    // 
	    this.chkPinDocumentsDbSourceObject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
	    this.chkPinDocumentsDbSourceObject.Margin = new System.Windows.Forms.Padding(16, 0, 0, 0);
	    this.chkPinDocumentsDbSourceObject.Properties.AutoWidth = true;
	    this.chkPinDocumentsDbSourceObject.Name = "chkPinDocumentsDbSourceObject";
	    this.chkPinDocumentsDbSourceObject.TabIndex = 30;
	    this.chkPinDocumentsDbSourceObject.Text = "O&pen source objects in the same window";
	    this.chkPinDocumentsDbSourceObject.Enabled = false;
	    // 
	    // chkShowTableDataView
	    // 
	    this.chkShowTableDataView.Properties.AutoWidth = true;
	    this.chkShowTableDataView.Name = "chkShowTableDataView";
	    this.chkShowTableDataView.TabIndex = 25;
	    this.chkShowTableDataView.Text = "Show &Data view for every Table and View editor";
	    // 
	    // chkUseTransactions
	    // 
	    this.chkUseTransactions.Properties.AutoWidth = true;
	    this.chkUseTransactions.Name = "chkUseTransactions";
	    this.chkUseTransactions.TabIndex = 26;
	    this.chkUseTransactions.Text = "&Use transactions";
	    // 
	    // chkShowOutputParams
	    // 
	    this.chkShowOutputParams.Properties.AutoWidth = true;
	    this.chkShowOutputParams.Name = "chkShowOutputParams";
	    this.chkShowOutputParams.TabIndex = 27;
	    this.chkShowOutputParams.Text = "&Show output parameters after procedure/function execution";
	    // 
	    // tlpCheckboxesPanel
	    // 
	    this.tlpCheckboxesPanel.AutoSize = true;
	    this.tlpCheckboxesPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	    this.tlpCheckboxesPanel.Dock = System.Windows.Forms.DockStyle.Top;
	    this.tlpCheckboxesPanel.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpCheckboxesPanel.Padding = new System.Windows.Forms.Padding(16, 0, 8, 8);
	    this.tlpCheckboxesPanel.Name = "tlpCheckboxesPanel";
	    this.tlpCheckboxesPanel.ColumnCount = 1;
	    this.tlpCheckboxesPanel.RowCount = 6;
	    this.tlpCheckboxesPanel.Controls.Add(this.chkShowTableDataView, 0, 0);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkUseTransactions, 0, 1);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkShowOutputParams, 0, 2);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkStopOnError, 0, 3);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkPinDocumentsByDefault, 0, 4);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkPinDocumentsDbSourceObject, 0, 5);
	    this.tlpCheckboxesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpCheckboxesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    // 
	    // EnvDbObjectDocumentsOptions
	    // 
	    this.Controls.Add(this.tlpCheckboxesPanel);
	    this.Name = "EnvDbObjectDocumentsOptions";
	    this.tlpCheckboxesPanel.ResumeLayout(false);
	    this.ResumeLayout(false);
	    this.PerformLayout();

    }
    #region Localization

    private void InitializeResources()
    {
      this.chkShowTableDataView.Text = CommonServicesRes.EnvDbObjectDocumentsOptions_chkShowTableDataView_Text;
      this.chkUseTransactions.Text = CommonServicesRes.EnvDbObjectDocumentsOptions_chkUseTransactions_Text;
      this.chkShowOutputParams.Text = CommonServicesRes.EnvDbObjectDocumentsOptions_chkShowOutputParams_Text;
      this.chkStopOnError.Text = CommonServicesRes.EnvDbObjectDocumentsOptions_chkStopOnError_Text;
      this.chkPinDocumentsByDefault.Text = CommonServicesRes.EnvDbObjectDocumentsOptions_chkPinDocumentsByDefault_Text;
      this.chkPinDocumentsDbSourceObject.Text = CommonServicesRes.EnvDbObjectDocumentsOptions_chkPinDocumentsDbSourceObject_Text;
    }

    #endregion

    public EnvDbObjectDocumentsOptions()
    {
      this.InitializeComponent();
      this.InitializeResources();

      // Controls docked Top are placed in reverse z-order, so moving this panel to the front docks
      // it below the inherited caption and radio panels.
      tlpCheckboxesPanel.BringToFront();

      // The language check ignores case and compares only the two-letter code. For "ru", two
      // checkboxes move down by 20 pixels.
      if (String.Compare(Devart.Shell.ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
          this.chkUseTransactions.Top += 20;
          this.chkShowOutputParams.Top += 20;
      }
    }
    protected override string CaptionText
    {
      get
      {
        return CommonServicesSR.EnvDbObjectDocumentsOptions;
      }
    }

    public override string HelpKeyword
    {
      get { return DbHelpKeywords.OptionsEnvironmentDocumentsObjectEditors; }
    }

    public override void LoadToControls()
    {
      base.LoadToControls();
      // A stored true selects the main view radio and false selects the tabbed one. The unboxing
      // cast throws if GetValue returns null or a value that is not a bool, and so do the casts
      // below.
      if ((bool)optionGroup.GetValue("SplittedDbObjectDocumentViewLayout") == true)
      {
        this.rbMainView.Checked = true;
      }
      else
      {
        this.rbClassic.Checked = true;
      }
      this.chkShowTableDataView.Checked = (bool)optionGroup.GetValue("ShowTableDataView");
      this.chkUseTransactions.Checked = (bool)optionGroup.GetValue("UseTransactions");
      this.chkShowOutputParams.Checked = (bool)optionGroup.GetValue("ShowOutputParams");
      this.chkStopOnError.Checked = (bool)optionGroup.GetValue("StopOnError");
      // The checkbox shows the inverse of the stored flag, so a stored PinDocumentByDefault of
      // false shows as checked.
      chkPinDocumentsByDefault.Checked = !(bool)optionGroup.GetValue("PinDocumentByDefault");
      // This sets the enabled state directly so the dependent box matches the loaded value,
      // whether or not the CheckedChanged handler ran.
      this.chkPinDocumentsDbSourceObject.Enabled = this.chkPinDocumentsByDefault.Checked;
      // Inverted in the same way: a stored false shows as checked.
      this.chkPinDocumentsDbSourceObject.Checked = !(bool)optionGroup.GetValue("PinDocumentDbSourceObject");
    }
 
    /// <summary>
    /// This writes back the same keys LoadToControls reads and inverts the two pin flags again, so
    /// loading and then applying with no edits stores the same values.
    /// </summary>
    public override void ApplyChanges()
    {
      base.ApplyChanges();

      optionGroup.SetValue("SplittedDbObjectDocumentViewLayout", rbMainView.Checked);
      optionGroup.SetValue("ShowTableDataView", chkShowTableDataView.Checked);
      optionGroup.SetValue("UseTransactions", chkUseTransactions.Checked);
      optionGroup.SetValue("ShowOutputParams", chkShowOutputParams.Checked);
      optionGroup.SetValue("StopOnError", chkStopOnError.Checked);
      optionGroup.SetValue("PinDocumentByDefault", !chkPinDocumentsByDefault.Checked);
      optionGroup.SetValue("PinDocumentDbSourceObject", !chkPinDocumentsDbSourceObject.Checked);

      // True commits the values set above and ends the edit session opened when the page was
      // created; the "Shell" group is not finished here.
      Devart.Shell.ServiceManager.Options.FinishEditGroup("Document", true);
    }

    /// <summary>
    /// This handler is attached to chkPinDocumentsByDefault and keeps the source-object option
    /// editable only while the default pin box is checked.
    /// </summary>
    private void CheckEdit1_CheckedChanged(object sender, EventArgs e)
    {
      this.chkPinDocumentsDbSourceObject.Enabled = this.chkPinDocumentsByDefault.Checked;
    }

  }
   
  


  /// <summary>
  /// Options page for SQL documents. Its layout choice is stored under SplittedDocumentViewLayout,
  /// a separate key from the object editor page, next to three data view switches.
  /// </summary>
  public class EnvSqlDocumentsOptions : EnvDocumentsOptions
  {
    private DevExpress.XtraEditors.CheckEdit chkShowDataView;
    private DevExpress.XtraEditors.CheckEdit chkRedirectData;
    private DevExpress.XtraEditors.CheckEdit chkActivateData;
    private System.Windows.Forms.TableLayoutPanel tlpCheckboxesPanel;


    [System.Diagnostics.DebuggerNonUserCode]
    private void InitializeComponent()
    {
	    this.chkShowDataView = new DevExpress.XtraEditors.CheckEdit();
	    this.chkRedirectData = new DevExpress.XtraEditors.CheckEdit();
	    this.chkActivateData = new DevExpress.XtraEditors.CheckEdit();
	    this.tlpCheckboxesPanel = new System.Windows.Forms.TableLayoutPanel();
	    this.tlpCheckboxesPanel.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // chkShowDataView
	    // 
	    this.chkShowDataView.Properties.AutoWidth = true;
	    this.chkShowDataView.Name = "chkShowDataView";
	    this.chkShowDataView.TabIndex = 21;
	    this.chkShowDataView.Text = "&Show Data view for every SQL document";
	    // 
	    // chkActivateData
	    // 
	    this.chkActivateData.Properties.AutoWidth = true;
	    this.chkActivateData.Name = "chkActivateData";
	    this.chkActivateData.TabIndex = 22;
	    this.chkActivateData.Text = "&Activate Data editor after query execution";
	    // 
	    // chkRedirectData
	    // 
	    this.chkRedirectData.Properties.AutoWidth = true;
	    this.chkRedirectData.Name = "chkRedirectData";
	    this.chkRedirectData.TabIndex = 23;
	    this.chkRedirectData.Text = "&Redirect data to Data window if Data view is closed";
	    // 
	    // tlpCheckboxesPanel
	    // 
	    this.tlpCheckboxesPanel.AutoSize = true;
	    this.tlpCheckboxesPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	    this.tlpCheckboxesPanel.Dock = System.Windows.Forms.DockStyle.Top;
	    this.tlpCheckboxesPanel.Margin = new System.Windows.Forms.Padding(0);
	    this.tlpCheckboxesPanel.Padding = new System.Windows.Forms.Padding(16, 0, 8, 8);
	    this.tlpCheckboxesPanel.Name = "tlpCheckboxesPanel";
	    this.tlpCheckboxesPanel.ColumnCount = 1;
	    this.tlpCheckboxesPanel.RowCount = 3;
	    this.tlpCheckboxesPanel.Controls.Add(this.chkShowDataView, 0, 0);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkActivateData, 0, 1);
	    this.tlpCheckboxesPanel.Controls.Add(this.chkRedirectData, 0, 2);
	    this.tlpCheckboxesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	    this.tlpCheckboxesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
	    // 
	    // EnvSqlDocumentsOptions
	    // 
	    this.Controls.Add(this.tlpCheckboxesPanel);
	    this.Name = "EnvSqlDocumentsOptions";
	    this.tlpCheckboxesPanel.ResumeLayout(false);
	    this.ResumeLayout(false);
	    this.PerformLayout();

    }
    #region Localization

    private void InitializeResources()
    {
      this.chkActivateData.Text = CommonServicesRes.EnvSqlDocumentsOptions_chkActivateData_Text;
      this.chkRedirectData.Text = CommonServicesRes.EnvSqlDocumentsOptions_chkRedirectData_Text;
      this.chkShowDataView.Text = CommonServicesRes.EnvSqlDocumentsOptions_chkShowDataView_Text;
    }

    #endregion

    public EnvSqlDocumentsOptions()
    {
      this.InitializeComponent();
      this.InitializeResources();
      // This uses the same z-order step as the object editor page, so the checkboxes dock below
      // the inherited panels.
      tlpCheckboxesPanel.BringToFront();
    }
    protected override string CaptionText
    {
      get
      {
        return CommonServicesSR.EnvSqlDocumentsOptionsCaption;
      }
    }

    public override string HelpKeyword
    {
      get { return DbHelpKeywords.OptionsEnvironmentDocumentsSQLDocuments; }
    }

    public override void LoadToControls()
    {
      base.LoadToControls();
      // The layout maps as on the object editor page: true selects the main view radio and false
      // the tabbed radio.
      if ((bool)optionGroup.GetValue("SplittedDocumentViewLayout") == true)
      {
        this.rbMainView.Checked = true;
      }
      else
      {
        this.rbClassic.Checked = true;
      }
      this.chkShowDataView.Checked = (bool)optionGroup.GetValue("ShowDataView");
      this.chkRedirectData.Checked = (bool)optionGroup.GetValue("RedirectToDataWindow");
      this.chkActivateData.Checked = (bool)optionGroup.GetValue("ActivateDataEditor");
    }
 
    public override void ApplyChanges()
    {
      base.ApplyChanges();

      optionGroup.SetValue("SplittedDocumentViewLayout", rbMainView.Checked == true);
      optionGroup.SetValue("ShowDataView", chkShowDataView.Checked);
      optionGroup.SetValue("RedirectToDataWindow", chkRedirectData.Checked );
      optionGroup.SetValue("ActivateDataEditor", chkActivateData.Checked );

      // This commits the "Document" group, so the values set above are saved and the edit session
      // ends.
      Devart.Shell.ServiceManager.Options.FinishEditGroup("Document", true);
    }
  }
}
