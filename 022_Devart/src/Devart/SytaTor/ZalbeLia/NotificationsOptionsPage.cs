/*
 * Options page where the user turns notifications on and sets a minimum query execution time in
 * seconds, both stored in the option group whose id the constructor receives. LoadToControls opens
 * an edit session on that group and copies its two values into a check box and a spin editor.
 * ApplyChanges writes the controls back and closes the session with true, while DiscardChanges
 * closes it with false. ResetPageToDefault sets each name in PageOptions to the group's default.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Mask;
    using DevExpress.XtraEditors.Repository;
    using Devart.Shell.Controls;
    using Devart.Shell.Utils;

    public class NotificationsOptionsPage : BaseOptionsControl
    {
        readonly string optionGroupId;

        /// <summary>
        /// Group returned by StartEditGroup in LoadToControls; ApplyChanges writes into it, so
        /// LoadToControls must run first.
        /// </summary>
        ZalbeLiaOptionGroup og;

        IEnumerable<string> pageOptions;
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private LabelControl ohGeneralSettings;
        private TableLayoutPanel tlpGeneralSettings;
        private CheckEdit cbEnableNotifications;
        private LabelControl lbTriggerSuggestion;
        private SpinEdit seMinTime;
        private LabelControl lbTriggerSuggestionMs;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotificationsOptionsPage(string id)
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the resource strings replace the designer's
            // hard-coded captions.
            this.ApplyResources();
            this.optionGroupId = id;
        }

        public override string HelpKeyword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return U3FA.OptionsPageKeys.Notifications; }
        }

        public override bool CanResetPageDefaults
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        public override IEnumerable<string> PageOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Built on first access and cached; the names must match the option keys the
                // group's SetValue and GetDefaultValue accept.
                if (this.pageOptions == null)
                {
                    this.pageOptions = new List<string>
                    {
                        "EnableNotifications",
                        "NotificationsMinTime"
                    };
                }

                return this.pageOptions;
            }
        }

        public override bool CustomResetPageDefault
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void LoadToControls()
        {
            this.og = (ZalbeLiaOptionGroup)Devart.Shell.ServiceManager.Options.StartEditGroup(this.optionGroupId);
            this.UpdateFromGroup(this.og);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void UpdateFromGroup(Devart.Shell.IOptionGroup group)
        {
            // The cast throws InvalidCastException if the caller passes a group of another type.
            ZalbeLiaOptionGroup scOptionGroup = (ZalbeLiaOptionGroup)group;
            
            this.cbEnableNotifications.Checked = scOptionGroup.EnableNotifications;
            // The value must fit the spin editor's range, whose maximum is 3000.
            this.seMinTime.Value = scOptionGroup.NotificationsMinTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyChanges()
        {
            this.og.EnableNotifications = this.cbEnableNotifications.Checked;
            // The cast drops any fraction, though the editor's IsFloatValue false and integer mask
            // already keep the value whole.
            this.og.NotificationsMinTime = (int)this.seMinTime.Value;

            // Passing true closes the edit session and keeps the values just written to og.
            Devart.Shell.ServiceManager.Options.FinishEditGroup(this.optionGroupId, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ResetPageToDefault(Devart.Shell.IOptionGroup optionGroup)
        {
            // Defaults go into the given group, not the controls, so the screen shows them only
            // after a later UpdateFromGroup.
            foreach (string option in this.PageOptions)
                optionGroup.SetValue(option, optionGroup.GetDefaultValue(option));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DiscardChanges()
        {
            base.DiscardChanges();
            // Passing false closes the same session that LoadToControls opened, without keeping
            // edits.
            Devart.Shell.ServiceManager.Options.FinishEditGroup(this.optionGroupId, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when called from Dispose; the base class then
            // disposes the child controls.
            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ohGeneralSettings = new DevExpress.XtraEditors.LabelControl();
            this.tlpGeneralSettings = new System.Windows.Forms.TableLayoutPanel();
            this.cbEnableNotifications = new DevExpress.XtraEditors.CheckEdit();
            this.lbTriggerSuggestion = new DevExpress.XtraEditors.LabelControl();
            this.seMinTime = new DevExpress.XtraEditors.SpinEdit();
            this.lbTriggerSuggestionMs = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel.SuspendLayout();
            this.tlpGeneralSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableNotifications)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableNotifications.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMinTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMinTime.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.ohGeneralSettings, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tlpGeneralSettings, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 0, 0, 8);
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(449, 307);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // ohGeneralSettings
            // 
            this.ohGeneralSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ohGeneralSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ohGeneralSettings.Appearance.Options.UseFont = true;
            this.ohGeneralSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.ohGeneralSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Left;
            this.ohGeneralSettings.LineVisible = true;
            this.ohGeneralSettings.Location = new System.Drawing.Point(8, 0);
            this.ohGeneralSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.ohGeneralSettings.Name = "ohGeneralSettings";
            this.ohGeneralSettings.Size = new System.Drawing.Size(441, 13);
            this.ohGeneralSettings.TabIndex = 1;
            this.ohGeneralSettings.Text = "General";
            // 
            // tlpGeneralSettings
            // 
            this.tlpGeneralSettings.AutoSize = true;
            this.tlpGeneralSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpGeneralSettings.ColumnCount = 3;
            this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpGeneralSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpGeneralSettings.Controls.Add(this.cbEnableNotifications, 0, 0);
            this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestion, 0, 1);
            this.tlpGeneralSettings.Controls.Add(this.seMinTime, 1, 1);
            this.tlpGeneralSettings.Controls.Add(this.lbTriggerSuggestionMs, 2, 1);
            this.tlpGeneralSettings.Location = new System.Drawing.Point(16, 21);
            this.tlpGeneralSettings.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.tlpGeneralSettings.Name = "tlpGeneralSettings";
            this.tlpGeneralSettings.RowCount = 2;
            this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpGeneralSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpGeneralSettings.Size = new System.Drawing.Size(292, 43);
            this.tlpGeneralSettings.TabIndex = 2;
            // 
            // cbEnableNotifications
            // 
            this.tlpGeneralSettings.SetColumnSpan(this.cbEnableNotifications, 3);
            this.cbEnableNotifications.Location = new System.Drawing.Point(0, 0);
            this.cbEnableNotifications.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.cbEnableNotifications.Name = "cbEnableNotifications";
            this.cbEnableNotifications.Properties.AutoWidth = true;
            this.cbEnableNotifications.Properties.Caption = "&Enable notifications";
            this.cbEnableNotifications.Size = new System.Drawing.Size(165, 19);
            this.cbEnableNotifications.TabIndex = 3;
            // 
            // lbTriggerSuggestion
            // 
            this.lbTriggerSuggestion.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbTriggerSuggestion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbTriggerSuggestion.Location = new System.Drawing.Point(24, 26);
            this.lbTriggerSuggestion.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
            this.lbTriggerSuggestion.Name = "lbTriggerSuggestion";
            this.lbTriggerSuggestion.Size = new System.Drawing.Size(191, 13);
            this.lbTriggerSuggestion.TabIndex = 9;
            this.lbTriggerSuggestion.Text = "&Start notification if query execution time exceeds";
            // 
            // seMinTime
            // 
            this.seMinTime.EditValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.seMinTime.Location = new System.Drawing.Point(219, 23);
            this.seMinTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.seMinTime.Name = "seMinTime";
            this.seMinTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.seMinTime.Properties.IsFloatValue = false;
            this.seMinTime.Properties.Mask.EditMask = "###0;";
            this.seMinTime.Properties.Mask.ShowPlaceHolders = false;
            this.seMinTime.Properties.MaxValue = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.seMinTime.Properties.ValidateOnEnterKey = true;
            this.seMinTime.Size = new System.Drawing.Size(55, 20);
            this.seMinTime.TabIndex = 10;
            // 
            // lbTriggerSuggestionMs
            // 
            this.lbTriggerSuggestionMs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbTriggerSuggestionMs.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbTriggerSuggestionMs.Location = new System.Drawing.Point(282, 26);
            this.lbTriggerSuggestionMs.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lbTriggerSuggestionMs.Name = "lbTriggerSuggestionMs";
            this.lbTriggerSuggestionMs.Size = new System.Drawing.Size(10, 13);
            this.lbTriggerSuggestionMs.TabIndex = 11;
            this.lbTriggerSuggestionMs.Text = "sec";
            // 
            // NotificationsOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "NotificationsOptionsPage";
            this.Size = new System.Drawing.Size(449, 307);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.tlpGeneralSettings.ResumeLayout(false);
            this.tlpGeneralSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableNotifications.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEnableNotifications)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMinTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMinTime)).EndInit();
            this.ResumeLayout(false);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyResources()
        {
            // These captions override the designer texts, for example the "sec" unit label next to
            // the spin editor.
            this.lbTriggerSuggestion.Text = Devart.SytaTor.ZalbeLiaRes.NotificationsOptionsPage_lbTriggerSuggestion_Text;
            this.lbTriggerSuggestionMs.Text = Devart.SytaTor.ZalbeLiaRes.NotificationsOptionsPage_lbTriggerSuggestionMs_Text;
            this.ohGeneralSettings.Text = Devart.SytaTor.ZalbeLiaRes.NotificationsOptionsPage_ohGeneralSettings_Text;
            this.cbEnableNotifications.Properties.Caption = Devart.SytaTor.ZalbeLiaRes.NotificationsOptionsPage_cbEnableNotifications_Properties_Caption;
        }
        #endregion
    }
}
