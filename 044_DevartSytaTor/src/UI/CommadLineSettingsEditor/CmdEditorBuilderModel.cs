/*
 * Abstract model behind a command-line script editor. It holds the parameters object, a map of
 * which optional attributes are on, and localized descriptions for those attributes. Subclasses
 * build the script text in GetCmdText and may override InitializeDescriptions, GetGeneratorType
 * and SaveSeparatedFiles. Every change made through SetAttributeEnabledStatus or ApplyAttributes
 * raises ModelDataChanged so listeners can rebuild their view. AppendExecute lets a subclass chain
 * an execute step onto its script, using a second parameters object and generator resolved from
 * the container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public abstract class CmdEditorBuilderModel
  {
    /// <summary>
    /// Resolved on the first AppendExecute that gets past its early return, then reused; InputFile,
    /// DatabaseName and Connection on the parameters are overwritten on every call.
    /// </summary>
    private BaseCommandLineGenerator executeCommandLineGenerator;
    private ConnectableCommandLineParameters executeCommandLineParameters;
    protected Dictionary<string, string> attributeDescriptions;

    public abstract string GetCmdText();

    public CmdEditorBuilderModel(IIocContainer container, BaseCommandLineParameters parameters)
    {
      this.AttributesToEnabledStatus = new Dictionary<string, bool>();
      this.attributeDescriptions = new Dictionary<string, string>();
      this.Container = container;
      this.Parameters = parameters;
      // Called from the base constructor, so an override runs before the subclass constructor body
      // and sees only the two dictionaries and the values set above.
      this.InitializeDescriptions();
    }

    public IIocContainer Container { get; }

    public Dictionary<string, bool> AttributesToEnabledStatus { get; set; }

    public BaseCommandLineParameters Parameters { get; private set; }

    public void SetAttributeEnabledStatus(string attributeName, bool status)
    {
      // The indexer adds the key if it is new or replaces its value, and listeners are notified
      // even when the status did not change.
      this.AttributesToEnabledStatus[attributeName] = status;
      this.OnModelDataChanged();
    }

    public void SaveCommandLineToFile(string fileName, string cmdText)
    {
      // Passing false overwrites any existing file, and WriteLine adds a trailing line break after
      // the text.
      using (StreamWriter streamWriter = new StreamWriter(fileName, false))
        streamWriter.WriteLine(cmdText);
      this.SaveSeparatedFiles();
    }

    public virtual string GetGeneratorType()
    {
      // With this base value, the third item that SaveCommandLineParametersToTextFile serializes
      // is null.
      return (string) null;
    }

    protected virtual void InitializeDescriptions()
    {
      // Dictionary.Add throws on a duplicate key, so an override that calls this base method must
      // not add these five keys again.
      this.attributeDescriptions.Add("EnableEchoOff", UISR.CmdEditorBuilder_EnableEchoOffDescription);
      this.attributeDescriptions.Add("pause", UISR.CmdEditorBuilder_PauseDescription);
      this.attributeDescriptions.Add("PowerShell", UISR.CmdEditorBuilder_PowerShellDescription);
      this.attributeDescriptions.Add("errorcode", UISR.CmdEditorBuilder_ErrorCodeDescription);
      this.attributeDescriptions.Add("execute", UISR.CmdEditorBuilder_ExecuteDescription);
    }

    internal void SaveCommandLineParametersToTextFile(string fileName)
    {
      // Serialized in this order: enabled map, parameters, then generator type.
      List<object> objectList = new List<object>()
      {
        (object) this.AttributesToEnabledStatus,
        (object) this.Parameters,
        (object) this.GetGeneratorType()
      };
      // The serializer comes from the container of the first entry returned for
      // IDatabaseProviderService.
      ServiceManager.GetContainer(ServiceManager.GetService<IDatabaseProviderService>()[0].Guid).Resolve<ICustomSerializer>("CommandLineGenerator").Serialize(fileName, (object) objectList);
      this.SaveSeparatedFiles();
    }

    protected virtual void SaveSeparatedFiles()
    {
    }

    public Dictionary<string, string> GetAttributeDescriptions()
    {
      // Returns the live dictionary and not a copy, so callers' changes show up here.
      return this.attributeDescriptions;
    }

    public void AppendExecute(System.Text.StringBuilder sb, string resultFile, string databaseName = null, IDataConnectionSupport connectionSupport = null)
    {
      // Nothing is appended unless "execute" is present and true and a result file is named. Once
      // this passes, the indexers below require "errorcode", "EnableEchoOff" and "PowerShell" to
      // be in the map, or they throw KeyNotFoundException.
      if (!this.AttributesToEnabledStatus.ContainsKey("execute") || !this.AttributesToEnabledStatus["execute"] || string.IsNullOrEmpty(resultFile))
        return;
      if (this.executeCommandLineParameters == null)
        this.executeCommandLineParameters = (ConnectableCommandLineParameters) this.Container.Resolve<BaseCommandLineParameters>("ExecuteCommandLineParameters");
      if (this.executeCommandLineGenerator == null)
        this.executeCommandLineGenerator = this.Container.Resolve<BaseCommandLineGenerator>("ExecuteCommandLineGenerator", (object) this.Container, (object) this.executeCommandLineParameters);
      if (this.AttributesToEnabledStatus["errorcode"])
        sb.AppendLine().Append("@if errorlevel 1 goto exit");
      this.executeCommandLineParameters.InputFile = resultFile;
      ConnectableCommandLineParameters parameters = this.Parameters as ConnectableCommandLineParameters;
      // Explicit arguments win; a null argument falls back to the model's own parameters, read as
      // ConnectableCommandLineParameters.
      this.executeCommandLineParameters.DatabaseName = databaseName ?? parameters.DatabaseName;
      this.executeCommandLineParameters.Connection = connectionSupport ?? parameters.Connection;
      List<string> stringList = new List<string>()
      {
        "execute",
        "connection",
        "inputfile"
      };
      if (this.AttributesToEnabledStatus["EnableEchoOff"])
        stringList.Add("EnableEchoOff");
      if (this.AttributesToEnabledStatus["PowerShell"])
        stringList.Add("PowerShell");
      // Example with errorcode on and resultFile out.sql: the text gains "@if errorlevel 1 goto
      // exit", then "@if exist "out.sql" " followed by the execute command, then ":exit". The
      // earlier step's failure therefore skips the execute, and a missing file skips it too.
      sb.AppendLine().AppendFormat("@if exist \"{0}\" ", resultFile);
      sb.Append(this.executeCommandLineGenerator.GetCommandLineText(stringList));
      if (!this.AttributesToEnabledStatus["errorcode"])
        return;
      sb.AppendLine().Append(":exit");
    }

    /// <summary>An attribute's value was set: the editors and the script text are shown anew.</summary>
    public virtual void ApplyAttributes()
    {
      this.OnModelDataChanged();
    }

    internal void OnModelDataChanged()
    {
      // Safe with no subscribers because of the null-conditional call.
      this.ModelDataChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler ModelDataChanged;
  }
}
