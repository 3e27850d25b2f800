/*
 * Finish page of the schema export wizard that adds a "save templates" check box and a label to
 * the base finish page. Both texts come from wizard properties. Ticking the box writes
 * SaveTemplates on the wizard, and the wizard's TemplateSaved event clears it. On load both
 * controls go into layout rows 25 and 26, and the log-file settings come from the "OptionGroup"
 * property.
 */
namespace Devart.SytaTor.Wizards
{
  using System;
  using System.Windows.Forms;

  using DevExpress.XtraEditors;

  using Devart.SytaTor.Utils;

  using Devart.Shell;
  using Devart.Shell.Wizards;
  using Devart.Shell.Utils;
  using Devart.Shell.UI;


  /// <summary>
  /// The view which provides UI for the wizard finish page
  /// </summary>
  public class SchemaExportFinishPage : FinishPage
  {
    protected LabelControl lbTemplateText;
    private CheckEdit chkOpenTemplate;
    private SchemaExportWizard exportWizard;

    public SchemaExportFinishPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
      this.exportWizard = (SchemaExportWizard)wizard;

      this.chkOpenTemplate.Text = (string)wizard.GetProperty("WizardPropertySaveProjectText");
      this.lbTemplateText.Text = (string)wizard.GetProperty("WizardPropertyTemplateLabelText");
      this.exportWizard.TemplateSaved += new EventHandler(exportWizard_TemplateSaved);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // A new delegate for the same method and target removes the subscription made in the
        // constructor.
        this.exportWizard.TemplateSaved -= new EventHandler(exportWizard_TemplateSaved);
      }

      base.Dispose(disposing);
    }

    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);
      this.chkOpenTemplate.Visible = true;
      this.lbTemplateText.Visible = true;
      // The controls start hidden in InitializeComponent and are shown and placed in the layout
      // only here.
      this.tlPageLayout.Controls.Add(this.lbTemplateText, 1, 25);
      this.tlPageLayout.Controls.Add(this.chkOpenTemplate, 1, 26);

      IOptionGroup options = (IOptionGroup)Wizard.GetProperty("OptionGroup");
      this.LogFilePath = (string)options.GetValue("LogFileName");
      this.OpenLogFileButtonEnabled = (bool)options.GetValue("WriteLog");

      this.chkOpenTemplate.Checked = exportWizard.SaveTemplates;
    }

    private void InitializeComponent()
    {
      this.lbTemplateText = new DevExpress.XtraEditors.LabelControl();
      this.chkOpenTemplate = new DevExpress.XtraEditors.CheckEdit();
      this.SuspendLayout();
      // 
      // lbTemplateText
      // 
      this.lbTemplateText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbTemplateText.Name = "lbTemplateText";
      this.lbTemplateText.Visible = false;
      this.lbTemplateText.TabIndex = 25;
      // 
      // chkOpenTemplate
      // 
      this.chkOpenTemplate.Properties.AutoWidth = true;
      this.chkOpenTemplate.Name = "chkOpenTemplate";
      this.chkOpenTemplate.Visible = false;
      this.chkOpenTemplate.TabIndex = 26;
      this.chkOpenTemplate.CheckedChanged += new System.EventHandler(this.OpenTemplate_CheckedChanged);
      // 
      // SchemaExportFinishPage
      // 
      this.Name = "SchemaExportFinishPage";
      this.ResumeLayout(false);

    }

    private void OpenTemplate_CheckedChanged(Object sender, EventArgs e)
    {
      // Keeps the assignment in LoadStateInternal from writing back to the wizard while loading.
      if (!IsLoading)
      {
        this.exportWizard.SaveTemplates = this.chkOpenTemplate.Checked;
      }
    }

    void exportWizard_TemplateSaved(object sender, EventArgs e)
    {
      // Unticking here also writes false to SaveTemplates unless the page is loading.
      this.chkOpenTemplate.Checked = false;
    }
  }
}
