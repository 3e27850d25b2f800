using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A command line provider that works on a database connection of one data provider: it takes the connection
  /// string from the /connection option and opens no connection itself; CheckConnection makes the provider's
  /// connection support for it.
  /// </summary>
  public abstract class ConnectableCommandLineProvider : BaseCommandLineProvider
  {
    protected const string ConnectionKey = "connection";

    protected const string DatabaseKey = "database";

    protected const string DatabaseShortKey = "db";

    private readonly Guid providerId;
    private string connectionString;

    protected ConnectableCommandLineProvider(Guid providerId)
    {
      this.providerId = providerId;
      RegShortOptionName(DatabaseShortKey, DatabaseKey);
    }

    /// <summary>The data provider whose container makes the connection.</summary>
    protected Guid ProviderId
    {
      get { return providerId; }
    }

    protected IDataConnectionSupport ConnectionSupport { get; set; }

    public override IDictionary<string, string> GetOptionsDescription(string argument)
    {
      IDictionary<string, string> options = base.GetOptionsDescription(argument);
      options[ConnectionKey] = ConsoleSR.CommandLineProvider_Connection;
      return options;
    }

    protected override void ReadOption(string argument, ICommandLineOption option)
    {
      if (string.Equals(option.Name, ConnectionKey, StringComparison.OrdinalIgnoreCase))
      {
        if (string.IsNullOrEmpty(option.Value))
          throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineInvalidSwitch, ConnectionKey));
        connectionString = option.Value;
        return;
      }
      base.ReadOption(argument, option);
    }

    protected override string CheckForRequiredOptions(string argument)
    {
      if (ConnectionSupport == null && string.IsNullOrEmpty(connectionString))
        return ConnectionKey;
      return base.CheckForRequiredOptions(argument);
    }

    /// <summary>The connection support is made before the work (the script's run reads its provider first).</summary>
    protected override void BeforeDoWork(ICommandLine commandLine)
    {
      base.BeforeDoWork(commandLine);
      CheckConnection();
    }

    /// <summary>Makes the connection support of the given connection string, through the data provider's container.</summary>
    protected void CheckConnection()
    {
      if (ConnectionSupport != null)
        return;
      if (string.IsNullOrEmpty(connectionString))
        throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineInvalidSwitch, ConnectionKey));
      IIocContainer container = ServiceManager.GetContainer(providerId);
      if (!container.IsRegistered<IConnectionModelBuilder>())
      {
        // A provider without a model builder (SQL Server's) takes the string as its connection editor gives it.
        ConnectionSupport = container.Resolve<IDataConnectionSupport>();
        ConnectionSupport.ConnectionString = connectionString;
        return;
      }
      IDataConnectionModel model = container.Resolve<IConnectionModelBuilder>().SetConnectionString(connectionString).Build();
      ConnectionSupport = container.Resolve<IDataConnectionSupport>(model);
    }
  }
}
