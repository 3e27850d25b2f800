/*
 * Options page for the "Debugger" option group, holding three mutually exclusive radio choices
 * kept as two booleans, plus a timeout in seconds. LoadToControls opens the edit group and fills
 * the controls. ApplyChanges writes the values back and calls FinishEditGroup with true.
 * DiscardChanges closes the group with false. ApplyChanges depends on LoadToControls having run
 * first, since only LoadToControls sets _optionGroup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
namespace Devart.SytaTor.Debugger
{
	public class DebuggingGeneralOptions : BaseOptionsControl
	{
		private System.ComponentModel.Container components = null;
		protected DevExpress.XtraEditors.LabelControl label6;
		protected LineControl lbSettingsPan;
		private DevExpress.XtraEditors.GroupControl gbEditDebug;
		private DevExpress.XtraEditors.CheckEdit rbAlwaysContinue;
		private DevExpress.XtraEditors.CheckEdit rbAlwaysRestart;
		private DevExpress.XtraEditors.CheckEdit rbWarnChanges;
		private DevExpress.XtraEditors.SpinEdit edTimeout;
		private DevExpress.XtraEditors.LabelControl lbTimeout;
		private DevExpress.XtraEditors.LabelControl lbSec;

		/// <summary>
		/// Edit handle from StartEditGroup; it stays null until LoadToControls runs.
		/// </summary>
		private IOptionGroup _optionGroup;
		
		/// <summary>
		/// InitializeComponent must come first because the caption assignments below use the
		/// controls it creates; UpdateLanguage replaces the designer text of lbTimeout and lbSec.
		/// </summary>
		public DebuggingGeneralOptions()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			UpdateLanguage();
			rbAlwaysRestart.Text = DebuggerSR.DebuggingGeneralOptions_rbAllwaysRestartText;
			rbAlwaysContinue.Text = DebuggerSR.DebuggingGeneralOptions_rbAlwaysContinueText;
			label6.Text = DebuggerSR.DebuggingGeneralOptions_label6Text;
			gbEditDebug.Text = DebuggerSR.DebuggingGeneralOptions_gbEditDebugText;
			rbWarnChanges.Text = DebuggerSR.DebuggingGeneralOptions_rbWarnChangesText;

			// For a "ru" shell locale, the group box is widened from 336 to 390 and each radio
			// from its designer width (312 or 264) to 350, so longer captions fit.
			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				gbEditDebug.Width = 390;
				rbWarnChanges.Width = 350;
				rbAlwaysContinue.Width = 350;
				rbAlwaysRestart.Width = 350;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label6 = new DevExpress.XtraEditors.LabelControl();
            this.lbSettingsPan = new LineControl();
            this.gbEditDebug = new DevExpress.XtraEditors.GroupControl();
            this.rbAlwaysContinue = new DevExpress.XtraEditors.CheckEdit();
            this.rbAlwaysRestart = new DevExpress.XtraEditors.CheckEdit();
            this.rbWarnChanges = new DevExpress.XtraEditors.CheckEdit();
            this.edTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.lbTimeout = new DevExpress.XtraEditors.LabelControl();
            this.lbSec = new DevExpress.XtraEditors.LabelControl();
            this.gbEditDebug.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlwaysContinue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlwaysRestart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbWarnChanges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // label6
            // 
            this.label6.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.label6.Location = new System.Drawing.Point(8, 0);
            this.label6.Name = "label6";
            this.label6.TabIndex = 0;
            // 
            // lbSettingsPan
            // 
            this.lbSettingsPan.Location = new System.Drawing.Point(52, 6);
            this.lbSettingsPan.Name = "lbSettingsPan";
            this.lbSettingsPan.Size = new System.Drawing.Size(419, 2);
            // 
            // gbEditDebug
            // 
            this.gbEditDebug.Controls.Add(this.rbAlwaysContinue);
            this.gbEditDebug.Controls.Add(this.rbAlwaysRestart);
            this.gbEditDebug.Controls.Add(this.rbWarnChanges);
            this.gbEditDebug.Location = new System.Drawing.Point(16, 24);
            this.gbEditDebug.Name = "gbEditDebug";
            this.gbEditDebug.Size = new System.Drawing.Size(336, 91);
            this.gbEditDebug.TabIndex = 20;
            this.gbEditDebug.TabStop = false;
            // 
            // rbAlwaysContinue
            // 
            this.rbAlwaysContinue.Properties.AutoWidth = true;
            this.rbAlwaysContinue.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbAlwaysContinue.Properties.RadioGroupIndex = 0;
            this.rbAlwaysContinue.Location = new System.Drawing.Point(8, 69);
            this.rbAlwaysContinue.Name = "rbAlwaysContinue";
            this.rbAlwaysContinue.Size = new System.Drawing.Size(312, 24);
            this.rbAlwaysContinue.TabIndex = 2;
            // 
            // rbAlwaysRestart
            // 
            this.rbAlwaysRestart.Properties.AutoWidth = true;
            this.rbAlwaysRestart.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbAlwaysRestart.Properties.RadioGroupIndex = 0;
            this.rbAlwaysRestart.Location = new System.Drawing.Point(8, 45);
            this.rbAlwaysRestart.Name = "rbAlwaysRestart";
            this.rbAlwaysRestart.Size = new System.Drawing.Size(312, 24);
            this.rbAlwaysRestart.TabIndex = 1;
            // 
            // rbWarnChanges
            // 
            this.rbWarnChanges.Properties.AutoWidth = true;
            this.rbWarnChanges.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbWarnChanges.Properties.RadioGroupIndex = 0;
            this.rbWarnChanges.Location = new System.Drawing.Point(8, 21);
            this.rbWarnChanges.Name = "rbWarnChanges";
            this.rbWarnChanges.Size = new System.Drawing.Size(264, 24);
            this.rbWarnChanges.TabIndex = 0;
            // 
            // edTimeout
            //             
            this.edTimeout.Properties.MinValue = 30;
            this.edTimeout.Properties.MaxValue = int.MaxValue;
            this.edTimeout.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            this.edTimeout.Properties.Mask.EditMask = "###0;";
            this.edTimeout.Properties.Mask.MaskType = MaskType.Numeric;
            this.edTimeout.Properties.Mask.ShowPlaceHolders = false;
            this.edTimeout.Properties.ValidateOnEnterKey = true;
            this.edTimeout.Location = new System.Drawing.Point(60, 121);
            this.edTimeout.Name = "edTimeout";
            this.edTimeout.Size = new System.Drawing.Size(70, 20);
            this.edTimeout.TabIndex = 23;
       
            // 
            // lbTimeout
            // 
            this.lbTimeout.AutoSize = true;
            this.lbTimeout.Location = new System.Drawing.Point(13, 123);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new System.Drawing.Size(45, 13);
            this.lbTimeout.TabIndex = 22;
            this.lbTimeout.Text = "&Timeout";
            // 
            // lbSec
            // 
            this.lbSec.Location = new System.Drawing.Point(135, 123);
            this.lbSec.Name = "lbSec";
            this.lbSec.Size = new System.Drawing.Size(45, 13);
            this.lbSec.TabIndex = 100;
            this.lbSec.Text = "sec";
            // 
            // DebuggingGeneralOptions
            //             
            this.Controls.Add(this.lbSec);
            this.Controls.Add(this.lbTimeout);
            this.Controls.Add(this.edTimeout);
            this.Controls.Add(this.gbEditDebug);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lbSettingsPan);
            this.Name = "DebuggingGeneralOptions";
            this.Size = new System.Drawing.Size(412, 269);
            this.gbEditDebug.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rbAlwaysContinue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlwaysRestart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbWarnChanges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		public override string HelpKeyword
		{
			get { return CommonHelpKeywords.OptionsDebuggingGeneral; }
		}

		void UpdateLanguage()
		{
			lbTimeout.Text = DebuggerRes.DebuggingGeneralOptions_lbTimeout_Text;
			lbSec.Text = DebuggerRes.DebuggingGeneralOptions_lbSec_Text;
		}


		public override void LoadToControls()
		{
			_optionGroup = ServiceManager.Options.StartEditGroup("Debugger");

            // Continue takes precedence over restart, and warn is shown only when both stored
            // flags are false; the casts throw if the stored values are not bool.
            if ((bool)_optionGroup.GetValue("DebugContinueWithoutSaving"))
                rbAlwaysContinue.Checked = true;
            else if ((bool)_optionGroup.GetValue("DebugSaveAndRestart"))
                rbAlwaysRestart.Checked = true;
            else
                rbWarnChanges.Checked = true;
            
            edTimeout.Value = (int)_optionGroup.GetValue("DebugTimeout");
		}
		
		public override void ApplyChanges()
		{
            // Warn has no flag of its own: it is stored as both flags false, which LoadToControls
            // reads back as warn.
            _optionGroup.SetValue("DebugContinueWithoutSaving", rbAlwaysContinue.Checked);
            _optionGroup.SetValue("DebugSaveAndRestart", rbAlwaysRestart.Checked);

		    int timeout;
		    // Reads Text rather than Value; if the text does not parse as an int, the stored
		    // timeout is left unchanged.
		    if (Int32.TryParse(edTimeout.Text, out timeout))
               _optionGroup.SetValue("DebugTimeout", timeout);

			ServiceManager.Options.FinishEditGroup("Debugger", true);
		}
		
		public override void DiscardChanges()
		{
			base.DiscardChanges();

			// Ends the group opened in LoadToControls, passing false where ApplyChanges passes
			// true.
			ServiceManager.Options.FinishEditGroup("Debugger", false);
		}

	}
}
