/*
 * Adds schema-import behaviour on top of ExecuteScriptWizard. The constructor sets the caption,
 * start text and header image and turns retry off, and the overridden properties supply the
 * import-specific success, failure, abort and output texts. Validation first defers to the base
 * class, then pings an open connection or opens a closed one. InitProgressMessage builds the
 * header, begin and progress strings, OutputMessage writes the begin line at start, and
 * SaveAsCommandLine copies the connection, database, file and encoding into a command-line editor
 * dialog.
 */
using System;
using System.Drawing;
using Devart.SytaTor.UI.CommandLineSettingsEditor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.SytaTor;

namespace Devart.SytaTor.SchemaTools
{
    /// <summary>
    /// Provides schema restore wizard basic functionality.
    /// </summary>
    public abstract class SchemaImportWizard : ExecuteScriptWizard
    {
        /// <summary>
        /// Initializes new instance of SchemaImportWizard class.
        /// </summary>
        /// <param name="container">The ioc container instance.</param>
        protected SchemaImportWizard(IIocContainer container)
            : base(container)
        {
            this.HeaderImageId = 1305;
            this.Name = "SchemaImportWizard";
            this.Caption = SytaTor.SR.SchemaImportWizardCaption;
            this.actionText = SytaTor.SR.RestoreWizard_StartText;
            // Clears the retry flag that SchemaWizard initializes to true.
            this.allowRetry = false;

            // Widens the minimal size by 100 horizontally only when the shell culture's two-letter
            // language is Russian, compared case-insensitively.
            if (string.Compare(ServiceManager.Shell.Culture.TwoLetterISOLanguageName, "ru",
                               StringComparison.InvariantCultureIgnoreCase) == 0)
                this.MinimalSizeCorrection = new Point(100, 0);
        }

        /// <summary>
        /// Always false here; derived wizards may override it.
        /// </summary>
        public virtual bool AllowDatabaseCreation
        {
            get
            {
                return false;
            }
        }

        protected override string ExecutionSucceededText
        {
            get
            {
                return SytaTor.SR.RestoreFinishPage_RestoreSuccessMsg;
            }
        }

        protected override string ExecutionFailedText
        {
            get
            {
                return SytaTor.SR.RestoreFinishPage_RestoreFailMsg;
            }
        }

        protected override string ExecutionAbortPartText
        {
            get
            {
                return ProviderSR.SchemaImportAbortPart;
            }
        }

        protected override string OutputDoneMessage
        {
            get { return ProviderSR.ExecutionFinished; }
        }

        /// <summary>
        /// Set certain pages steps accordingly
        /// </summary>
        /// <param name="pageId">Id of the specified page</param>
        /// <returns>UI sequence step</returns>
        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            // Only this exact page id is marked subordinate; every other id falls back to the base
            // mapping.
            if (pageId == "PageSchemaConnection")
            {
                return UISequenceSteps.Subordinate;
            }
            return base.GetUISequenceStep(pageId);
        }

        /// <summary>
        /// Check the validity of the connection to the selected server
        /// </summary>
        /// <returns>Whether it executes successfully or not</returns>
        protected override bool IsWizardValid()
        {
            if (!base.IsWizardValid())
                return false;

            // There is no exception handling here, so a failing Ping or Open propagates out of
            // validation instead of returning false, unlike SchemaWizard.CheckConnection.
            if (ConnectionSupport.IsOpen)
                ConnectionSupport.Ping();
            else
                ConnectionSupport.Open();

            return true;
        }
        
        protected override void InitProgressMessage()
        {
            base.InitProgressMessage();
            restoreBeginHeader = String.Format(SytaTor.SR.SchemaImportOutput, ConnectionSupport.GetDefaultName());
            restoreBeginDatabase = String.Format(SytaTor.SR.SchemaImportBegin, DatabaseName);
            // Passing the literal "{0}" as the second argument means the resource's {1} slot turns
            // into a {0} placeholder in progressMessage, while {0} is filled with the database
            // name.
            progressMessage = String.Format(SytaTor.SR.SchemaImportProgressMessage, DatabaseName, "{0}");
        }

        protected string restoreBeginDatabase;

        protected override void OutputMessage(bool start)
        {
            base.OutputMessage(start);
            // Only the start call adds the database line, and it comes after whatever the base
            // output wrote.
            if (start)
                ServiceManager.Output.OutputString("General", restoreBeginDatabase, false);
        }

        public override void SaveAsCommandLine()
        {
            // Called first so the page's state is saved before the wizard's properties are read
            // into the parameters below.
            CurrentPage.SaveState();

            var parameters = new ExecuteCommandLineParameters
                {
                    Connection = ConnectionSupport,
                    DatabaseName = DatabaseName,
                    InputFile = FileName,
                    Encoding = FileEncoding
                };

            // The builder is resolved with the container and parameters, and the using block
            // disposes the form once the modal dialog closes.
            using (var dialog = GetCmdSettingsEditorForm(Container.Resolve<SchemaImportCmdEditorBuilder>(Container, parameters)))
                dialog.ShowDialog();
        }

        public virtual SytaTor.UI.CommandLineSettingsEditor.CmdSettingsEditorForm GetCmdSettingsEditorForm(
            SytaTor.UI.CommandLineSettingsEditor.CmdEditorBuilder builder)
        {
            return new SytaTor.UI.CommandLineSettingsEditor.CmdSettingsEditorForm(builder.EditorModel, 1305, SytaTor.SR.SchemaImportCaption);
        }
    }
}
