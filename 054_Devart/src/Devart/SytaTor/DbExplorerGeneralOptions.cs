/*
 * Options page for the database explorer. Two radio pairs pick the default action for tables and
 * views and for procedures and functions, and a checkbox controls detailed column names in the
 * tree. LoadToControls opens the "DbExplorer" edit group and keeps it in optionGroup. ApplyChanges
 * or DiscardChanges later closes that group with commit true or false, so loading must come first.
 * Turning the column-detail setting on or off also relabels the nodes of the explorer tree. The
 * constructor builds the controls with literal English texts, then replaces those texts with
 * resource strings.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.Shell.CommonRes;
using Devart.SytaTor.Utils;


namespace Devart.SytaTor
{
  /// <summary>
  /// Summary description for DbExplorerGeneralOptions.
  /// </summary>
  public class DbExplorerGeneralOptions : BaseOptionsControl
  {
    private DevExpress.XtraEditors.LabelControl lbSettings;
    private Devart.Shell.Controls.LineControl lbSettingsPan;
    private DevExpress.XtraEditors.GroupControl gbTableView;
    private DevExpress.XtraEditors.GroupControl gbProcedureFunction;
    private DevExpress.XtraEditors.LabelControl lbDefaultAction;
    private Devart.Shell.Controls.LineControl lbDefaultActionPan;
    /// <summary>
    /// These two CheckEdits act as radio buttons in group index 0 (table and view); the next two
    /// form group 1 (procedure and function).
    /// </summary>
    private DevExpress.XtraEditors.CheckEdit rbTableViewOpenObjectEditor;
    private DevExpress.XtraEditors.CheckEdit rbTableViewRetrieveData;
    private DevExpress.XtraEditors.CheckEdit rbProcedureFunctionOpenObjectEditorDesign;
    private DevExpress.XtraEditors.CheckEdit rbProcedureFunctionExecute;
    /// <summary>
    /// Edit session opened by LoadToControls. It is null until then, and ApplyChanges and the
    /// column-detail comparison read it directly.
    /// </summary>
    private IOptionGroup optionGroup;
    private DevExpress.XtraEditors.CheckEdit chkShowColumnDetails;
    /// <summary>
    /// Disposed in Dispose only when non-null; InitializeComponents never assigns it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public DbExplorerGeneralOptions()
    {
      // The controls must exist before AssignText writes their Text properties, so this order is
      // required.
      InitializeComponents();
      AssignText();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public override string HelpKeyword
    {
      get { return DbHelpKeywords.OptionsDbExplorerGeneral; }
    }

    // Load and ApplyChanges from  DbExplorerGeneralOptions
    public override void LoadToControls()
    {
      optionGroup = ServiceManager.Options.StartEditGroup("DbExplorer");

      // Each radio is checked only on an exact string match. A stored value matching neither
      // string leaves both radios of the pair unchecked.
      string tableViewDefaultActionString = (string)optionGroup.GetValue("TableViewDefaultAction");
      rbTableViewOpenObjectEditor.Checked = (tableViewDefaultActionString == "OpenObjectEditor");
      rbTableViewRetrieveData.Checked = (tableViewDefaultActionString == "RetrieveData");

      string procedureDefaultActionString = (string)optionGroup.GetValue("ProcedureFunctionDefaultAction");
      rbProcedureFunctionOpenObjectEditorDesign.Checked = (procedureDefaultActionString == "OpenObjectEditor");
      rbProcedureFunctionExecute.Checked = (procedureDefaultActionString == "Execute");

      // The stored value must be a boxed bool; a null or another type makes the unboxing cast
      // throw.
      chkShowColumnDetails.Checked  = (bool)optionGroup.GetValue("ShowColumnDetails");
    }

    public override void ApplyChanges()
    {
      // Each pair is saved from its first radio alone: checked gives "OpenObjectEditor", anything
      // else gives the other value. For example, a stored "X" loads with both radios clear and is
      // saved back as "RetrieveData".
      optionGroup.SetValue("TableViewDefaultAction", rbTableViewOpenObjectEditor.Checked ? "OpenObjectEditor" : "RetrieveData");
      optionGroup.SetValue("ProcedureFunctionDefaultAction", rbProcedureFunctionOpenObjectEditorDesign.Checked ? "OpenObjectEditor" : "Execute");

      // Compared against the value still held in the group before anything is written, so refresh
      // is true only on a real change. The setting is written only in that case.
      bool refresh = chkShowColumnDetails.Checked != (bool)optionGroup.GetValue("ShowColumnDetails");
      if (refresh)
        optionGroup.SetValue("ShowColumnDetails", chkShowColumnDetails.Checked);

      // The group is committed with true before the tree update below runs.
      ServiceManager.Options.FinishEditGroup("DbExplorer", true);

      if (refresh)
      {
        // The try/finally guarantees Wait.Stop even if UpdateNodesText throws.
        ServiceManager.Wait.Start();
        try
        {
          // If the explorer window is null or not a HierarchyControl, the relabel is skipped
          // silently.
          Devart.SytaTor.UI.Tree.HierarchyControl explorerWindow = ServiceManager.GetService<IExplorerService>().HierarchyWindow as Devart.SytaTor.UI.Tree.HierarchyControl;
          if (explorerWindow != null)
            explorerWindow.UpdateNodesText();
        }
        finally
        {
          ServiceManager.Wait.Stop();
        }
      }
    }

    /// <summary>
    /// Ends the edit group with false, so no values set during this session are committed.
    /// </summary>
    public override void DiscardChanges()
    {
      base.DiscardChanges();
      ServiceManager.Options.FinishEditGroup("DbExplorer", false);
    }

    #region Initialize controls

    /// <summary>
    /// Creates every control, then suspends layout on both group boxes and the page while positions
    /// are set. Layout resumes at the end with a single PerformLayout. Positions are absolute
    /// pixels: the checkbox sits at y 24, the default-action label and its line near y 57–63, and
    /// the two group boxes at y 81 and y 159, each 72 high.
    /// </summary>
    private void InitializeComponents()
    {
      this.lbSettings = new DevExpress.XtraEditors.LabelControl();
      this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
      this.gbTableView = new DevExpress.XtraEditors.GroupControl();
      this.rbTableViewRetrieveData = new DevExpress.XtraEditors.CheckEdit();
      this.rbTableViewOpenObjectEditor = new DevExpress.XtraEditors.CheckEdit();
      this.gbProcedureFunction = new DevExpress.XtraEditors.GroupControl();
      this.rbProcedureFunctionExecute = new DevExpress.XtraEditors.CheckEdit();
      this.rbProcedureFunctionOpenObjectEditorDesign = new DevExpress.XtraEditors.CheckEdit();
      this.lbDefaultAction = new DevExpress.XtraEditors.LabelControl();
      this.lbDefaultActionPan = new Devart.Shell.Controls.LineControl();
      this.chkShowColumnDetails = new DevExpress.XtraEditors.CheckEdit();
      this.gbTableView.SuspendLayout();
      this.gbProcedureFunction.SuspendLayout();
      this.SuspendLayout();
      // lbSettings
      this.lbSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbSettings.Location = new System.Drawing.Point(8, 0);
      this.lbSettings.Name = "lbSettings";
      this.lbSettings.Size = new System.Drawing.Size(46, 13);
      this.lbSettings.TabIndex = 0;
      this.lbSettings.Text = "Settings";
      // lbSettingsPan
      this.lbSettingsPan.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
      this.lbSettingsPan.Name = "lbSettingsPan";
      this.lbSettingsPan.Size = new System.Drawing.Size(319, 2);
      this.lbSettingsPan.TabIndex = 1;
      // gbTableView
      this.gbTableView.Controls.Add(this.rbTableViewRetrieveData);
      this.gbTableView.Controls.Add(this.rbTableViewOpenObjectEditor);
      this.gbTableView.Location = new System.Drawing.Point(16, 81);
      this.gbTableView.Name = "gbTableView";
      this.gbTableView.Size = new System.Drawing.Size(200, 72);
      this.gbTableView.TabIndex = 3;
      this.gbTableView.TabStop = false;
      this.gbTableView.Text = "Table and View";
      // rbTableViewRetrieveData
      this.rbTableViewRetrieveData.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbTableViewRetrieveData.Properties.RadioGroupIndex = 0;
      this.rbTableViewRetrieveData.Location = new System.Drawing.Point(8, 46);
      this.rbTableViewRetrieveData.Name = "rbTableViewRetrieveData";
      this.rbTableViewRetrieveData.Size = new System.Drawing.Size(184, 24);
      this.rbTableViewRetrieveData.TabIndex = 1;
      this.rbTableViewRetrieveData.Text = "&Retrieve data";
      // rbTableViewOpenObjectEditor
      this.rbTableViewOpenObjectEditor.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbTableViewOpenObjectEditor.Properties.RadioGroupIndex = 0;
      this.rbTableViewOpenObjectEditor.Location = new System.Drawing.Point(8, 22);
      this.rbTableViewOpenObjectEditor.Name = "rbTableViewOpenObjectEditor";
      this.rbTableViewOpenObjectEditor.Size = new System.Drawing.Size(184, 24);
      this.rbTableViewOpenObjectEditor.TabIndex = 0;
      this.rbTableViewOpenObjectEditor.Text = "&Open object editor";
      // gbProcedureFunction
      this.gbProcedureFunction.Controls.Add(this.rbProcedureFunctionExecute);
      this.gbProcedureFunction.Controls.Add(this.rbProcedureFunctionOpenObjectEditorDesign);
      this.gbProcedureFunction.Location = new System.Drawing.Point(16, 159);
      this.gbProcedureFunction.Name = "gbProcedureFunction";
      this.gbProcedureFunction.Size = new System.Drawing.Size(200, 72);
      this.gbProcedureFunction.TabIndex = 5;
      this.gbProcedureFunction.TabStop = false;
      this.gbProcedureFunction.Text = "Procedure and Function";
      // rbProcedureFunctionExecute
      this.rbProcedureFunctionExecute.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbProcedureFunctionExecute.Properties.RadioGroupIndex = 1;
      this.rbProcedureFunctionExecute.Location = new System.Drawing.Point(8, 46);
      this.rbProcedureFunctionExecute.Name = "rbProcedureFunctionExecute";
      this.rbProcedureFunctionExecute.Size = new System.Drawing.Size(184, 24);
      this.rbProcedureFunctionExecute.TabIndex = 3;
      this.rbProcedureFunctionExecute.Text = "E&xecute";
      // rbProcedureFunctionOpenObjectEditorDesign
      this.rbProcedureFunctionOpenObjectEditorDesign.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbProcedureFunctionOpenObjectEditorDesign.Properties.RadioGroupIndex = 1;
      this.rbProcedureFunctionOpenObjectEditorDesign.Location = new System.Drawing.Point(8, 22);
      this.rbProcedureFunctionOpenObjectEditorDesign.Name = "rbProcedureFunctionOpenObjectEditorDesign";
      this.rbProcedureFunctionOpenObjectEditorDesign.Size = new System.Drawing.Size(184, 24);
      this.rbProcedureFunctionOpenObjectEditorDesign.TabIndex = 2;
      this.rbProcedureFunctionOpenObjectEditorDesign.Text = "Open ob&ject editor";
      // lbDefaultAction
      this.lbDefaultAction.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbDefaultAction.Location = new System.Drawing.Point(8, 57);
      this.lbDefaultAction.Name = "lbDefaultAction";
      this.lbDefaultAction.Size = new System.Drawing.Size(74, 13);
      this.lbDefaultAction.TabIndex = 0;
      this.lbDefaultAction.Text = "Default action";
      // lbDefaultActionPan
      this.lbDefaultActionPan.Location = new System.Drawing.Point(80, 63);
      this.lbDefaultActionPan.Name = "lbDefaultActionPan";
      this.lbDefaultActionPan.Size = new System.Drawing.Size(391, 2);
      this.lbDefaultActionPan.TabIndex = 2;
      // chkShowColumnDetails
      this.chkShowColumnDetails.Properties.AutoWidth = true;
      this.chkShowColumnDetails.Location = new System.Drawing.Point(16, 24);
      this.chkShowColumnDetails.Name = "chkShowColumnDetails";
      this.chkShowColumnDetails.Size = new System.Drawing.Size(198, 18);
      this.chkShowColumnDetails.TabIndex = 2;
      this.chkShowColumnDetails.Text = "&Show detailed column name in tree";
      // DbExplorerGeneralOptions
      this.Controls.Add(this.lbSettings);
      this.Controls.Add(this.lbSettingsPan);
      this.Controls.Add(this.lbDefaultAction);
      this.Controls.Add(this.lbDefaultActionPan);
      this.Controls.Add(this.gbProcedureFunction);
      this.Controls.Add(this.gbTableView);
      this.Controls.Add(this.chkShowColumnDetails);
      this.Name = "DbExplorerGeneralOptions";
      this.Size = new System.Drawing.Size(348, 306);
      // ResumeLayout(false) on each container defers the layout pass to the single PerformLayout
      // that follows.
      this.gbTableView.ResumeLayout(false);
      this.gbProcedureFunction.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    #region Assigned Text
    /// <summary>
    /// Overwrites every literal text from InitializeComponents with resource strings. The
    /// design-radio field takes the ...OpenObjectEditor_Text resource.
    /// </summary>
    private void AssignText()
    {
      this.lbSettings.Text = CommonServicesRes.DbExplorerGeneralOptions_lbSettings_Text;
      this.chkShowColumnDetails.Text = CommonServicesRes.DbExplorerGeneralOptions_chkShowColumnDetails_Text;
      this.gbTableView.Text = CommonServicesRes.DbExplorerGeneralOptions_gbTableView_Text;
      this.rbTableViewRetrieveData.Text = CommonServicesRes.DbExplorerGeneralOptions_rbTableViewRetrieveData_Text;
      this.rbTableViewOpenObjectEditor.Text = CommonServicesRes.DbExplorerGeneralOptions_rbTableViewOpenObjectEditor_Text;
      this.gbProcedureFunction.Text = CommonServicesRes.DbExplorerGeneralOptions_gbProcedureFunction_Text;
      this.rbProcedureFunctionExecute.Text = CommonServicesRes.DbExplorerGeneralOptions_rbProcedureFunctionExecute_Text;
      this.rbProcedureFunctionOpenObjectEditorDesign.Text = CommonServicesRes.DbExplorerGeneralOptions_rbProcedureFunctionOpenObjectEditor_Text;
      this.lbDefaultAction.Text = CommonServicesRes.DbExplorerGeneralOptions_lbDefaultAction_Text;
    }
    #endregion
  }
}
