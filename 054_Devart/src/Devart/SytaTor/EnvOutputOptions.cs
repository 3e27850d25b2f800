/*
 * Hosts a settings page for output, SQL log and error-tracing preferences that live in two option
 * groups, "Document" and "Shell". LoadToControls opens both groups for editing and copies their
 * values into the check boxes. ApplyChanges writes the boxes back and finishes both groups with
 * true, while DiscardChanges finishes them with false. The two group handles are kept in fields
 * between these calls, so LoadToControls must run before either of the others. Right after the
 * controls are built, the captions set by the designer are replaced with resource strings.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using System.Diagnostics;
using DevExpress.XtraEditors;

using System.Drawing;

namespace Devart.SytaTor
{
  public class EnvOutputOptions : BaseOptionsControl
  {
    LabelControl lbSettings;
    LineControl lbSettingsPan;
    CheckEdit chkShowEventTime;
    CheckEdit chkTextDataView;
    LabelControl lbSqlLog;
    LineControl lbSqlLogPan;
    CheckEdit chkWriteToSqlLog;

    /// <summary>
    /// Handles returned by StartEditGroup in LoadToControls. They stay null until that method runs,
    /// and ApplyChanges writes through them.
    /// </summary>
    IOptionGroup documentOptions;
    IOptionGroup shellOptions;

    CheckEdit chkEnableLogging;
    CheckEdit chkDeleteLogFile;
    CheckEdit chkHandleExceptions;
    LabelControl lbErrorTracing;
    LineControl lineControl1;
    private IContainer components;

    public EnvOutputOptions()
    {
      // SetControlsText must follow this call, since the controls it relabels are created here.
      InitializeComponent();

      SetControlsText();

      // Outside Visual Studio the box is hidden, but LoadToControls still fills it and
      // ApplyChanges still writes its state back.
      chkHandleExceptions.Visible = (ServiceManager.Shell.IdeType == IdeType.VisualStudio);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public override string HelpKeyword
    {
      get
      {
        return CommonHelpKeywords.OptionsEnvironmentOutput;
      }
    }

    public override void LoadToControls()
    {
      documentOptions = ServiceManager.Options.StartEditGroup("Document");
      shellOptions = ServiceManager.Options.StartEditGroup("Shell");

      chkTextDataView.Checked = (bool)documentOptions.GetValue("TextDataViewMode");
      chkShowEventTime.Checked = (bool)shellOptions.GetValue("ShowEventTime");
      chkWriteToSqlLog.Checked = (bool)documentOptions.GetValue("WriteToSqlLog");

      // The trace level is reduced to on or off. Any level above Off checks the box, and
      // ApplyChanges saves a checked box as Verbose. A stored TraceLevel.Error, for example, shows
      // as checked and is saved back as Verbose.
      chkEnableLogging.Checked = ((TraceLevel)shellOptions.GetValue("TraceLevel")) > TraceLevel.Off;
      chkDeleteLogFile.Checked = (bool)shellOptions.GetValue("DeleteAppLogFile");
      chkHandleExceptions.Checked = (bool)shellOptions.GetValue("HandleThirdPartyExceptions");
    }

    public override void ApplyChanges()
    {
      documentOptions.SetValue("TextDataViewMode", chkTextDataView.Checked);
      shellOptions.SetValue("ShowEventTime", chkShowEventTime.Checked);
      documentOptions.SetValue("WriteToSqlLog", chkWriteToSqlLog.Checked);
      shellOptions.SetValue("TraceLevel", chkEnableLogging.Checked ? TraceLevel.Verbose : TraceLevel.Off);
      shellOptions.SetValue("DeleteAppLogFile", chkDeleteLogFile.Checked);
      shellOptions.SetValue("HandleThirdPartyExceptions", chkHandleExceptions.Checked);

      // Both groups are finished only after every value has been set on their handles.
      ServiceManager.Options.FinishEditGroup("Document", true);
      ServiceManager.Options.FinishEditGroup("Shell", true);
    }

    public override void DiscardChanges()
    {
      base.DiscardChanges();

      // Closes the same two groups LoadToControls opened, passing false where ApplyChanges passes
      // true.
      ServiceManager.Options.FinishEditGroup("Document", false);
      ServiceManager.Options.FinishEditGroup("Shell", false);
    }

    private void InitializeComponent()
    {
      this.lbSettings = new DevExpress.XtraEditors.LabelControl();
      this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
      this.chkShowEventTime = new DevExpress.XtraEditors.CheckEdit();
      this.chkTextDataView = new DevExpress.XtraEditors.CheckEdit();
      this.lbSqlLog = new DevExpress.XtraEditors.LabelControl();
      this.lbSqlLogPan = new Devart.Shell.Controls.LineControl();
      this.chkWriteToSqlLog = new DevExpress.XtraEditors.CheckEdit();
      this.chkEnableLogging = new DevExpress.XtraEditors.CheckEdit();
      this.chkDeleteLogFile = new DevExpress.XtraEditors.CheckEdit();
      this.chkHandleExceptions = new DevExpress.XtraEditors.CheckEdit();
      this.lbErrorTracing = new DevExpress.XtraEditors.LabelControl();
      this.lineControl1 = new Devart.Shell.Controls.LineControl();
      this.SuspendLayout();
      // 
      // lbSettings
      // 
      this.lbSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbSettings.Location = new System.Drawing.Point(8, 0);
      this.lbSettings.Name = "lbSettings";
      this.lbSettings.Size = new System.Drawing.Size(45, 13);
      this.lbSettings.TabIndex = 0;
      this.lbSettings.Text = "Settings";
      // 
      // lbSettingsPan
      // 
      this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
      this.lbSettingsPan.Name = "lbSettingsPan";
      this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
      this.lbSettingsPan.TabIndex = 4;
      // 
      // chkShowEventTime
      // 
      this.chkShowEventTime.Location = new System.Drawing.Point(16, 45);
      this.chkShowEventTime.Name = "chkShowEventTime";
      this.chkShowEventTime.Properties.AutoWidth = true;
      this.chkShowEventTime.Size = new System.Drawing.Size(164, 18);
      this.chkShowEventTime.TabIndex = 3;
      this.chkShowEventTime.Text = "Show &time for output events";
      // 
      // chkTextDataView
      // 
      this.chkTextDataView.Location = new System.Drawing.Point(16, 24);
      this.chkTextDataView.Name = "chkTextDataView";
      this.chkTextDataView.Properties.AutoWidth = true;
      this.chkTextDataView.Size = new System.Drawing.Size(280, 18);
      this.chkTextDataView.TabIndex = 2;
      this.chkTextDataView.Text = "Turn on '&Redirect Data to Output Window' by default";
      // 
      // lbSqlLog
      // 
      this.lbSqlLog.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbSqlLog.Location = new System.Drawing.Point(8, 71);
      this.lbSqlLog.Name = "lbSqlLog";
      this.lbSqlLog.Size = new System.Drawing.Size(49, 13);
      this.lbSqlLog.TabIndex = 4;
      this.lbSqlLog.Text = "SQL Log";
      // 
      // lbSqlLogPan
      // 
      this.lbSqlLogPan.Location = new System.Drawing.Point(52, 77);
      this.lbSqlLogPan.Name = "lbSqlLogPan";
      this.lbSqlLogPan.Size = new System.Drawing.Size(419, 2);
      this.lbSqlLogPan.TabIndex = 5;
      // 
      // chkWriteToSqlLog
      // 
      this.chkWriteToSqlLog.Location = new System.Drawing.Point(16, 95);
      this.chkWriteToSqlLog.Name = "chkInternalOperations";
      this.chkWriteToSqlLog.Properties.AutoWidth = true;
      this.chkWriteToSqlLog.Size = new System.Drawing.Size(119, 18);
      this.chkWriteToSqlLog.TabIndex = 8;
      this.chkWriteToSqlLog.Text = "Write queries sent by the program to the &SQL Log";
      // 
      // chkEnableLogging
      // 
      this.chkEnableLogging.Location = new System.Drawing.Point(16, 145);
      this.chkEnableLogging.Name = "chkEnableLogging";
      this.chkEnableLogging.Properties.AutoWidth = true;
      this.chkEnableLogging.Size = new System.Drawing.Size(133, 18);
      this.chkEnableLogging.TabIndex = 9;
      this.chkEnableLogging.Text = "&Log application errors";
      // 
      // chkDeleteLogFile
      // 
      this.chkDeleteLogFile.Location = new System.Drawing.Point(16, 165);
      this.chkDeleteLogFile.Name = "chkDeleteLogFile";
      this.chkDeleteLogFile.Properties.AutoWidth = true;
      this.chkDeleteLogFile.Size = new System.Drawing.Size(133, 18);
      this.chkDeleteLogFile.TabIndex = 9;
      this.chkDeleteLogFile.Text = "&Delete application log after closing";
      // 
      // chkHandleExceptions
      // 
      this.chkHandleExceptions.Location = new System.Drawing.Point(16, 185);
      this.chkHandleExceptions.Name = "chkHandleExceptions";
      this.chkHandleExceptions.Properties.AutoWidth = true;
      this.chkHandleExceptions.Size = new System.Drawing.Size(133, 18);
      this.chkHandleExceptions.TabIndex = 10;
      this.chkHandleExceptions.Text = "&Keep third party exceptions handled";
      // 
      // lbErrorTracing
      // 
      this.lbErrorTracing.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbErrorTracing.Location = new System.Drawing.Point(8, 121);
      this.lbErrorTracing.Name = "lbErrorTracing";
      this.lbErrorTracing.Size = new System.Drawing.Size(74, 13);
      this.lbErrorTracing.TabIndex = 10;
      this.lbErrorTracing.Text = "Event Tracing";
      // 
      // lineControl1
      // 
      this.lineControl1.Location = new System.Drawing.Point(52, 127);
      this.lineControl1.Name = "lineControl1";
      this.lineControl1.Size = new System.Drawing.Size(419, 2);
      this.lineControl1.TabIndex = 11;
      // 
      // EnvOutputOptions
      // 
      this.Controls.Add(this.lbErrorTracing);
      this.Controls.Add(this.lineControl1);
      this.Controls.Add(this.chkEnableLogging);
      this.Controls.Add(this.chkDeleteLogFile);
      this.Controls.Add(this.chkShowEventTime);
      this.Controls.Add(this.chkTextDataView);
      this.Controls.Add(this.chkHandleExceptions);
      this.Controls.Add(this.lbSettings);
      this.Controls.Add(this.lbSettingsPan);
      this.Controls.Add(this.lbSqlLog);
      this.Controls.Add(this.lbSqlLogPan);
      this.Controls.Add(this.chkWriteToSqlLog);
      this.Name = "EnvOutputOptions";
      this.ResumeLayout(false);
    }

    void SetControlsText()
    {
      lbSettings.Text = CommonServicesRes.EnvOutputOptions_lbSettings_Text;
      chkShowEventTime.Text = CommonServicesRes.EnvOutputOptions_chkShowEventTime_Text;
      chkTextDataView.Text = CommonServicesRes.EnvOutputOptions_chkTextDataView_Text;
      lbSqlLog.Text = CommonServicesRes.EnvOutputOptions_lbSqlLog_Text;
      chkWriteToSqlLog.Text = CommonServicesRes.EnvOutputOptions_chkWriteToSqlLog_Text;
      chkEnableLogging.Text = CommonServicesRes.EnvOutputOptions_chkEnableLogging_Text;
      lbErrorTracing.Text = CommonServicesRes.EnvOutputOptions_lbErrorTracing_Text;
      chkDeleteLogFile.Text = CommonServicesRes.EnvOutputOptions_chkDeleteLogFile_Text;
      chkHandleExceptions.Text = CommonServicesRes.EnvOutputOptions_chkHandleExceptions_Text;
    }
  }
}
