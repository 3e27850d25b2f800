using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Data;
using System.Windows.Forms;
using System.Data.Common;

namespace Devart.SytaTor
{
  /// <summary>
  /// Represents some facilities for <see cref="IDataConnectionSupport"/> command line parsing.
  /// </summary>
  public class CommandLineConnectionReader
  {
    /// <summary>
    /// Describes command line key name for connection string.
    /// </summary>
    public const string ConnectionKey = "connection";
    /// <summary>
    /// Case-insensitive keys let switches match regardless of case; only keys already present here
    /// are accepted by ReadOption.
    /// </summary>
    Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
    List<string> requredParameters = new List<string>();
    string connectionString;
    protected IIocContainer container;

    /// <summary>
    /// Gets available and read connection parameters from command line.
    /// </summary>
    protected Dictionary<string, string> Parameters
    {
      get { return parameters; }
      private set { parameters = value; }
    }
    /// <summary>
    /// Gets required parameters from command line.
    /// </summary>
    protected List<string> RequredParameters
    {
      get { return requredParameters; }
      private set { requredParameters = value; }
    }
    /// <summary>
    /// Gets connection string from command line.
    /// </summary>
    protected string ConnectionString
    {
      get { return connectionString; }
      set { connectionString = value; }
    }

    /// <summary>
    /// Initialize new instance of the <see cref="CommandLineConnectionReader"/> class.
    /// </summary>
    public CommandLineConnectionReader(IIocContainer container)
    {
      this.container = container;
    }

    /// <summary>
    /// Read command line option.
    /// </summary>
    public void ReadOption(ICommandLineOption option)
    {
      // Tracks switches seen in this option only, so a repeat within one option is rejected while
      // a later option may set the same switch again.
      var parametersValues = new HashSet<string>();

      foreach (var attr in option.Attributes)
      {
        var name = attr.Name.ToLowerInvariant();

        // A connection switch may appear before others; any later non-connection attribute then
        // fails, while earlier ones were already stored.
        if (name == ConnectionKey)
        {
          ConnectionString = attr.Value;
          continue;
        }

        // Once a full connection string is given, no individual switch may follow it.
        if (ConnectionString != null)
          throw new CommandLineUsageException(
            string.Format(ErrorsRes.CmdLineInvalidSwitch, name));

        // Checks run in order: unknown name, then duplicate, then empty value; the first failure
        // is reported.
        string message = null;
        if (!parameters.ContainsKey(name))
          message = ErrorsRes.CmdLineUnknownSwitch;
        else if (parametersValues.Contains(name))
          message = ErrorsRes.CmdLineSwitchAlreadyAvailable;
        else if (string.IsNullOrEmpty(attr.Value))
          message = ErrorsRes.CmdLineInvalidSwitch;

        if (message != null)
          throw new CommandLineUsageException(string.Format(message, name));

        parameters[name] = attr.Value;
        parametersValues.Add(name);
      }
    }

    /// <summary>
    /// Validate command line options.
    /// </summary>
    public void Validate()
    {
      // A full connection string makes individual required switches unnecessary.
      if (ConnectionString != null)
        return;

      // A required parameter counts as present only when its value is non-null; only the first
      // missing one is reported.
      var missedParameters =
        RequredParameters.Except(
          from parameter in Parameters where parameter.Value != null select parameter.Key,
          StringComparer.InvariantCultureIgnoreCase);

      if (missedParameters.Any())
        throw new CommandLineUsageException(
          string.Format(ErrorsRes.CmdLineInvalidSwitch, missedParameters.First()));
    }

    /// <summary>
    /// Gets <see cref="IDataConnectionSupport"/> from command line options.
    /// </summary>
    public IDataConnectionSupport GetConnection()
    {
      string connectionString = ConnectionString;
      IDataConnectionSupport connection = container.Resolve<IDataConnectionSupport>();

      if (connectionString == null)
      {
        // Null-valued entries are skipped so unset parameters do not appear in the built string.
        DbConnectionStringBuilder connectionStringBuilder =
          (DbConnectionStringBuilder)connection.Factory.CreateObject("ConnectionString");

        foreach (KeyValuePair<string, string> pair in
          from p in Parameters where p.Value != null select p)
        {
          connectionStringBuilder[pair.Key] = pair.Value;
        }

        connectionString = connectionStringBuilder.ConnectionString;
      }

      // The connection string is assigned whether it came from the switch or the builder.
      connection.ConnectionString = connectionString;

      return connection;
    }

    public virtual string GetParametersDescription()
    {
      return CompareSR.CmdLineDescSource2;
    }
  }
}
