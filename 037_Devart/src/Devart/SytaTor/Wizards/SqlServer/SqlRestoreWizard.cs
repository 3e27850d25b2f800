/*
 * SQL Server restore wizard built on SqlBackupRestoreWizardBase. It places source/target, files
 * and options pages ahead of the base's progress and finish pages. It keeps one SqlRestoreSettings
 * object that callers read and replace through GetProperty and SetProperty. Those settings feed
 * CreateScriptGenerator and decide CanExecuteNow through IsValid. Navigation is allowed only after
 * WizardPropertyAllowNavigation is set to true. After a successful run, the connection's tree
 * node, if there is one, is refreshed.
 */
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.Resources;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Wizards;
using System.Drawing;

namespace Devart.SytaTor.Wizards.SqlServer
{
    internal class SqlRestoreWizard : SqlBackupRestoreWizardBase
    {
        private Icon icon;
        /// <summary>
        /// Defaults to false, unlike the base class, which always allows navigation.
        /// </summary>
        private bool allowNavigation;

        public SqlRestoreWizard(IIocContainer container)
            : base(container)
        {
            // The base GetProperty compares the name with this exact string to choose the restore
            // text for RepeatText.
            this.Name = "RestoreDatabaseWizard";
            this.Caption = MsSqlSR.RestoreWizardCaption;
            this.actionText = MsSqlSR.RestoreWizard_RestoreText;
            // The same image is loaded again in SetupVisualStyle.
            this.HeaderImage = XamlImage.Load(global::Devart.SytaTor.Resources.SqlServer.Resources.RestoreData, 48, 48, true);
        }

        public SqlDatabase database;
        /// <summary>
        /// SourceDatabaseName is written into the current object, so setting
        /// WizardPropertyRestoreSettings afterwards drops a source name set earlier.
        /// </summary>
        private SqlRestoreSettings restoreSettings = new SqlRestoreSettings();

        public string DefaultDataFolder
        {
            get;
            set;
        }

        public string DefaultLogFolder
        {
            get;
            set;
        }

        protected override bool AllowNavigation
        {
            get
            {
                return this.allowNavigation;
            }
        }
        protected override string ProgressPageCaption
        {
            get { return MsSqlSR.RestoreProgressPage_Caption; }
        }
        protected override string ProgressPageDescription
        {
            get { return MsSqlSR.RestoreProgressPage_Desc; }
        }
        protected override string ProgressPageHelpKeyword
        {
            get { return HelpKeywords.RestoreDatabaseProgressPage; }
        }
        protected override string FinishPageCaption
        {
            get { return SR.FinishPage_Caption; }
        }
        protected override string FinishPageDescription
        {
            get { return Devart.SytaTor.DbStringsRes.FinishPage_Description; }
        }
        protected override string FinishPageHelpKeyword
        {
            get { return HelpKeywords.RestoreDatabaseFinishPage; }
        }
        protected override string AbortQuestion
        {
            get { return MsSqlSR.AbortRestoreDatabase; }
        }

        protected override void SetupVisualStyle()
        {
            HeaderImage = XamlImage.Load(global::Devart.SytaTor.Resources.SqlServer.Resources.RestoreData, 48, 48, true);
            base.SetupVisualStyle();
        }

        protected override Icon Icon
        {
            get
            {
                // The icon is loaded on first use and then reused.
                if (this.icon == null)
                {
                    this.icon = global::Devart.SytaTor.Resources.Resources.RestoreDataIcon;
                }
                return icon;
            }
        }
        protected override string GetHeaderMessage()
        {
            // Canceled runs also carry the Failed flag, so this check must come first. Otherwise
            // an aborted restore would be reported as a failure.
            if (this.wizardResult.State.HasFlag(WizardResultState.Canceled))
            {
                return MsSqlSR.RestoreWizardFinishMessageAborted;
            }
            if (this.wizardResult.State.HasFlag(WizardResultState.Failed))
            {
                return MsSqlSR.RestoreWizardFinishMessageFailed;
            }
            return MsSqlSR.RestoreWizardFinishMessageDone;
        }
        protected override IScriptGenerator CreateScriptGenerator()
        {
            return new SqlRestoreScriptGenerator(this.restoreSettings);
        }

        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            if (pageId == "PageRestoreOptions")
            {
                // Marks the options page as the last page the user fills in before immediate
                // execution.
                return UISequenceSteps.LastUserPageForImmediateExeution;
            }
            return base.GetUISequenceStep(pageId);
        }
        protected override bool CanExecuteNow()
        {
            // Execution also needs a connection and valid settings. Without a connection it
            // returns false before the settings are checked.
            if (base.CanExecuteNow() && this.ConnectionSupport != null)
            {
                return this.restoreSettings.IsValid();
            }
            return false;
        }
        protected override void RegisterPages()
        {
            // Registered before base.RegisterPages, so the order is source/target, files, options,
            // then progress and finish.
            this.RegisterPage(typeof(SourceTargetRestorePage), "PageRestoreSourceTarget", MsSqlSR.RestoreSourceTargetPage_Caption, MsSqlSR.RestoreSourceTargetPage_Desc, HelpKeywords.RestoreDatabaseSourcePage);
            this.RegisterPage(typeof(FilesRestorePage), "PageRestoreFiles", MsSqlSR.RestoreFilesPage_Caption, MsSqlSR.RestoreFilesPage_Desc, HelpKeywords.RestoreDatabaseFilesPage);
            this.RegisterPage(typeof(OptionsRestorePage), "PageRestoreOptions", GlossaryRes.Options, MsSqlSR.RestoreOptionsPage_Desc, HelpKeywords.RestoreDatabaseOptionsPage);
            base.RegisterPages();
        }

        public override void SetProperty(string propertyName, object value)
        {
            if (propertyName == "WizardPropertySourceDatabaseName")
            {
                // The string cast throws InvalidCastException for a non-string value, while a null
                // value is stored as null.
                this.restoreSettings.SourceDatabaseName = (string)value;
                return;
            }
            if (propertyName == "WizardPropertyDatabase")
            {
                // The as cast turns a value of any other type into null instead of throwing.
                this.database = (value as SqlDatabase);
                return;
            }
            if (propertyName == "WizardPropertyRestoreSettings")
            {
                this.restoreSettings = (SqlRestoreSettings)value;
                return;
            }
            if (propertyName == "WizardPropertyAllowNavigation")
            {
                // A null or non-bool value makes this unboxing cast throw.
                this.allowNavigation = (bool)value;
                return;
            }
            base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// WizardPropertyAllowNavigation can be set but not read here; reading it goes on to the
        /// base class.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == "WizardPropertySourceDatabaseName")
            {
                return this.restoreSettings.SourceDatabaseName;
            }
            if (propertyName == "WizardPropertyDatabase")
            {
                return this.database;
            }
            if (propertyName == "WizardPropertyRestoreSettings")
            {
                return this.restoreSettings;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Above 120 dpi the correction is (285, 260), and at or below 96 dpi it is (60, 80).
        /// Exactly 120 dpi falls through to the base and gets (285, 175). A Russian UI still adds
        /// 15 to the width afterwards.
        /// </summary>
        protected override Point GetMinimalSizeCorrection(float dpi)
        {
            if (dpi > 120f)
            {
                return new Point(285, 260);
            }
            if (dpi <= 96f)
            {
                return new Point(60, 80);
            }
            return base.GetMinimalSizeCorrection(dpi);
        }

        protected override void OnExecutionSucceeded()
        {
            base.OnExecutionSucceeded();
            // Only a NodeObject that is an INode triggers a refresh of its parent hierarchy; any
            // other object, or null, skips it.
            INode iNode = this.ConnectionSupport.DataConnection.NodeObject as INode;
            if (iNode != null)
            {
                iNode.ParentHierarchy.StartRefresh(iNode);
            }
        }
    }

}
