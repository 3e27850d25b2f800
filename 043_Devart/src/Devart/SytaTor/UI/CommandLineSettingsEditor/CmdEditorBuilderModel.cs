/*
 * Holds the state of the command-line editor: the enabled flag for each attribute key, the
 * parameters object and the localized attribute descriptions. SetAttributeEnabledStatus changes a
 * flag and raises ModelDataChanged. Derived classes produce the command text through GetCmdText.
 * SaveCommandLineToFile writes that text as a script, and SaveSettingsToFile serializes the flags,
 * parameters and generator type. AppendExecute adds a second step that runs a generated execute
 * command against the result file. BeginUpdate and EndUpdate keep a nesting counter exposed as
 * IsUpdating.
 */
using Devart.ComponentModel;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
    public abstract class CmdEditorBuilderModel : BindableBase, ISupportUpdate
    {
        /// <summary>
        /// Depth of nested BeginUpdate calls. IsUpdating is true while it is nonzero.
        /// </summary>
        private uint updateCount;
        /// <summary>
        /// Resolved from the container the first time AppendExecute runs with execute enabled, then
        /// reused. Its parameters object is overwritten on each call.
        /// </summary>
        private BaseCommandLineGenerator executeGenerator;
        private ConnectableCommandLineParameters executeParameters;
        #region Fields

        private readonly IIocContainer container;
        private Dictionary<string, bool> attributesToEnabledStatus;
        private BaseCommandLineParameters parameters;
        private EventHandler modelDataChanged;
        protected Dictionary<string, string> attributeDescriptions;
        #endregion Fields

        #region Constructor

        /// <summary>
        /// InitializeDescriptions is virtual and runs before a derived constructor body.
        /// Dictionary.Add throws on a duplicate key, so an override must not add a key that the
        /// base already added.
        /// </summary>
        public CmdEditorBuilderModel(IIocContainer container, BaseCommandLineParameters parameters)
        {
            AttributesToEnabledStatus = new Dictionary<string, bool>();
            attributeDescriptions = new Dictionary<string, string>();
            this.container = container;
            Parameters = parameters;
            InitializeDescriptions();
        }

        #endregion Constructor

        #region Properties

        public IIocContainer Container
        {
            get
            {
                return this.container;
            }
        }

        public bool IsUpdating
        {
            get { return updateCount != 0; }
        }

        public Dictionary<string, bool> AttributesToEnabledStatus
        {
            get
            {
                return this.attributesToEnabledStatus;
            }

            set
            {
                this.attributesToEnabledStatus = value;
            }
        }

        public BaseCommandLineParameters Parameters
        {
            get
            {
                return this.parameters;
            }

            private set
            {
                this.parameters = value;
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// The IsUpdating notification fires only on the 0→1 transition. For example, Begin, Begin,
        /// End, End raises exactly two notifications.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
            if (updateCount == 1)
                OnPropertyChanged("IsUpdating");
        }

        public void EndUpdate()
        {
            // An EndUpdate call at zero is ignored, so the unsigned counter never wraps around.
            if (updateCount > 0)
            {
                updateCount--;
                if (updateCount == 0)
                    OnPropertyChanged("IsUpdating");
            }
        }

        /// <summary>
        /// Adds or overwrites the flag, and raises ModelDataChanged on every call, even when the
        /// value is unchanged.
        /// </summary>
        public void SetAttributeEnabledStatus(string attributeName, bool status)
        {
            AttributesToEnabledStatus[attributeName] = status;
            OnModelDataChanged();
        }

        /// <summary>
        /// The false argument truncates any existing file. The script's first line runs chcp 65001,
        /// switching the console code page to UTF-8, and the command text follows it. The save hook
        /// runs only after the writer has been disposed.
        /// </summary>
        public void SaveCommandLineToFile(string fileName, string cmdText)
        {
            using (StreamWriter sw = new StreamWriter(fileName, false))
            {
                sw.WriteLine(new StringBuilder("chcp 65001").AppendLine().Append(cmdText));
            }

            OnCommandLineFileSaved(fileName);
        }

        /// <summary>
        /// The base returns null, and that null is stored as the third serialized item.
        /// </summary>
        public virtual string GetGeneratorType() { return null; }
        protected virtual void InitializeDescriptions()
        {
            attributeDescriptions.Add("EnableEchoOff", UISR.CmdEditorBuilder_EnableEchoOffDescription);
            attributeDescriptions.Add("pause", UISR.CmdEditorBuilder_PauseDescription);
            attributeDescriptions.Add("PowerShell", UISR.CmdEditorBuilder_PowerShellDescription);
            attributeDescriptions.Add("errorcode", UISR.CmdEditorBuilder_ErrorCodeDescription);
            attributeDescriptions.Add("execute", UISR.CmdEditorBuilder_ExecuteDescription);
        }

        /// <summary>
        /// Serialized order: enabled flags, parameters, generator type. The serializer is resolved
        /// from the container of the first registered database provider service, so at least one
        /// must exist.
        /// </summary>
        internal void SaveSettingsToFile(string fileName)
        {
            List<object> parameters = new List<object>() { AttributesToEnabledStatus, this.Parameters, GetGeneratorType() };
            ServiceManager.GetContainer(ServiceManager.GetService<IDatabaseProviderService>()[0].Guid)
                .Resolve<ICustomSerializer>("CommandLineGenerator").Serialize(fileName, parameters);
            OnCommandLineFileSaved(fileName);
        }
        protected virtual void OnCommandLineFileSaved(string fileName) { }
        /// <summary>
        /// Returns the live dictionary, so a caller's changes alter this model's descriptions.
        /// </summary>
        public Dictionary<string, string> GetAttributeDescriptions()
        {
            return this.attributeDescriptions;
        }

        /// <summary>
        /// Appends only when the "execute" flag is present and true and resultFile is non-empty.
        /// Otherwise sb is left unchanged. Past that check, "errorcode", "EnableEchoOff" and
        /// "PowerShell" are read by indexer, so those keys must exist.
        /// </summary>
        public void AppendExecute(StringBuilder sb, string resultFile,  string databaseName = null, IDataConnectionSupport connectionSupport = null)
        {
            if (AttributesToEnabledStatus.ContainsKey("execute") && AttributesToEnabledStatus["execute"] && !string.IsNullOrEmpty(resultFile))
            {
                if (executeParameters == null)
                {
                    executeParameters = (ConnectableCommandLineParameters)Container.Resolve<BaseCommandLineParameters>("ExecuteCommandLineParameters");
                }

                if (executeGenerator == null)
                {
                    executeGenerator = Container.Resolve<BaseCommandLineGenerator>("ExecuteCommandLineGenerator",
                                                                                  Container, executeParameters);
                }

                // With errorcode enabled, the block jumps to the exit label when the preceding
                // command failed. This skips the execute line, and the label is written at the
                // end.
                if (AttributesToEnabledStatus["errorcode"])
                {
                    sb.AppendLine().Append("@if errorlevel 1 goto exit");
                }

                executeParameters.InputFile = resultFile;
                ConnectableCommandLineParameters connectableParameters = Parameters as ConnectableCommandLineParameters;
                // Explicit arguments win. Otherwise the values come from this model's parameters
                // when they are connectable, and are null if not.
                executeParameters.DatabaseName = databaseName ?? connectableParameters?.DatabaseName;
                executeParameters.Connection = connectionSupport ?? connectableParameters?.Connection;
                // execute, connection and inputfile are always requested; echo-off and PowerShell
                // are added only when enabled.
                List<string> attributes = new List<string>() { "execute", "connection", "inputfile" };
                if (AttributesToEnabledStatus["EnableEchoOff"])
                {
                    attributes.Add("EnableEchoOff");
                }

                if (AttributesToEnabledStatus["PowerShell"])
                {
                    attributes.Add("PowerShell");
                }

                // Produces a line such as @if exist "out.sql" followed by the generated command,
                // so the execute step runs only when the result file exists.
                sb.AppendLine().AppendFormat("@if exist \"{0}\" ", resultFile);
                sb.Append(executeGenerator.GetCommandLineText(attributes));

                if (AttributesToEnabledStatus["errorcode"])
                {
                    sb.AppendLine().Append(":exit");
                }
            }
        }
        #endregion Public methods
        public abstract string GetCmdText();
        #region Event Handlers
        /// <summary>
        /// The null-conditional call makes this a no-op when there are no subscribers.
        /// </summary>
        internal void OnModelDataChanged()
        {
            this.modelDataChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ModelDataChanged
        {
            add
            {
                this.modelDataChanged += value;
            }

            remove
            {
                this.modelDataChanged -= value;
            }
        }

        #endregion Event Handlers
    }
}
