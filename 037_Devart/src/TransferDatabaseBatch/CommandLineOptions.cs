/*
 * Parses the switches of the transferdatabase command into one TransferDatabaseSettings instance.
 * A provider calls one of the Is*Option tests to pick a switch by name, then the matching Read*
 * method, which validates the switch value and its attributes. Each Read* method throws
 * CommandLineUsageException with a usage hint on bad input. Valid input is written into the shared
 * settings. Read methods that add to collections (databases, logins) accumulate across calls,
 * while the others overwrite the earlier value. Project files are loaded straight into the same
 * settings object.
 */
using System;
using System.Linq;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.Data.SqlServer;
using CommandLineUsageException = Devart.Shell.CommandLineUsageException;

namespace TransferDatabaseBatch
{
  internal class CommandLineOptions
  {
    /// <summary>
    /// Created once in the constructor and mutated by every Read* method; the provider reads it
    /// through Settings when it validates and runs the transfer.
    /// </summary>
    private TransferDatabaseSettings settings;

    #region Properties

    public TransferDatabaseSettings Settings {
      get {
        return this.settings;
      }
    }

    #endregion

    public CommandLineOptions()
    {
      this.settings = new TransferDatabaseSettings();
    }

    /// <summary>
    /// The Is*Option tests compare only the switch name, ignoring case, so "/Proxy" and "/proxy"
    /// both match; value and attributes are checked later by the Read* method.
    /// </summary>
    public static bool IsProxyOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "proxy", StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsErrorHandlingOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "errorhandling", StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsDatabaseOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "database", StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsConnectionOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "connection", StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsSharedFolderOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "sharedfolder", StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsProjectFileOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "projfile", StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsCopyLoginsOption(ICommandLineOption option)
    {
      return string.Equals(option.Name, "copylogins", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Accepts /proxy:source or /proxy:target and stores either a named credential or a user
    /// account on that side. If a user attribute is present it wins and any name attribute is
    /// ignored. Example: "/proxy:target name:p1" sets TargetProxyCredential.Name to "p1" and leaves
    /// the account unset.
    /// </summary>
    public void ReadProxy(ICommandLineOption option)
    {
      bool isSource = false;
      if (string.Equals(option.Value, "source", StringComparison.OrdinalIgnoreCase)) {
        isSource = true;
      } else if (!string.Equals(option.Value, "target", StringComparison.OrdinalIgnoreCase)) {
        throw new CommandLineUsageException("Unexpected format. Use /proxy:source|target");
      }

      ICommandLineOption attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "user", StringComparison.OrdinalIgnoreCase));
      if (attribute == null)
      {
        // Without a user attribute the name attribute is mandatory and produces a ProxyCredential
        // instead of a ProxyAccount.
        attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "name", StringComparison.OrdinalIgnoreCase));
        if (attribute == null)
          throw new CommandLineUsageException("Unexpected format. Use /proxy:source|target user:<name> [password:<***>] | name:<name>");

        var credential = new ProxyCredential();
        credential.Name = attribute.Value;

        if (isSource)
          settings.SourceProxyCredential = credential;
        else
          settings.TargetProxyCredential = credential;

        // Returns early so the account path below does not also run.
        return;
      }

      var account = new ProxyAccount();
      account.UserName = attribute.Value;

      // The password is optional; when absent, Password is left at whatever ProxyAccount defaults
      // to.
      attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "password", StringComparison.OrdinalIgnoreCase));
      if (attribute != null)
        account.Password = attribute.Value;

      if (isSource)
        settings.SourceProxyAccount = account;
      else
        settings.TargetProxyAccount = account;
    }

    public void ReadSharedFolder(ICommandLineOption option)
    {
      settings.SharedFolder = option.Value;
    }

    /// <summary>
    /// Hands the same settings instance to TransferProjectLoader, which loads the file named by the
    /// switch value.
    /// </summary>
    public void ReadProjectFile(ICommandLineOption option)
    {
      var loader = new TransferProjectLoader(settings);
      loader.Load(option.Value);
    }

    /// <summary>
    /// "/copylogins:all" selects Copy mode and ignores attributes. Any other value selects Transfer
    /// mode and needs at least one attribute. Every attribute must be a name, each optionally
    /// followed directly by a destname. Example: "name:a destname:b name:c" adds two mappings, a→b
    /// and c with no destination name. A leading destname, or any other attribute name, throws.
    /// </summary>
    public void ReadCopyLogins(ICommandLineOption option)
    {
      if (string.Equals(option.Value, "all", StringComparison.OrdinalIgnoreCase))
        settings.CopyLoginsMode = CopyLoginsMode.Copy;
      else {
        if (option.Attributes.Count == 0)
          throw new CommandLineUsageException("Unexpected format. Use /copylogins:all| (name:<login>[destname:<login>])+");

        settings.CopyLoginsMode = CopyLoginsMode.Transfer;
        for (int index = 0; index < option.Attributes.Count; index++) {
          var attribute = option.Attributes[index];
          if (string.Equals(attribute.Name, "name", StringComparison.OrdinalIgnoreCase)) {
            var login = new LoginMapping();
            login.SourceName = attribute.Value;

            // Looks one attribute ahead. When it is a destname, index is advanced past it so the
            // loop does not treat it as an unexpected attribute.
            int nextIndex = index + 1;
            if (nextIndex < option.Attributes.Count) {
              attribute = option.Attributes[nextIndex];
              if (string.Equals(attribute.Name, "destname", StringComparison.OrdinalIgnoreCase)) {
                login.DestinationName = attribute.Value;
                index = nextIndex;
              }
            }

            // Mappings are appended, so repeating /copylogins adds to the list rather than
            // replacing it.
            settings.Logins.Add(login);
          } else
            throw new CommandLineUsageException("Unexpected format. Use /copylogins: (name:<login>[destname:<login>])+");
        }
      }
    }

    /// <summary>
    /// Requires a mode attribute of ignore or abort; an optional log attribute also turns on
    /// writing the report to that file path.
    /// </summary>
    public void ReadErrorHandling(ICommandLineOption option)
    {
      var errorHandling = settings.ErrorHandling;
      var attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "mode", StringComparison.OrdinalIgnoreCase));
      if (attribute == null)
        throw new CommandLineUsageException("Unexpected format. Use /errorhandling: mode:ignore|abort [log:<filepath>]");

      if (string.Equals(attribute.Value, "ignore", StringComparison.OrdinalIgnoreCase))
        errorHandling.Mode = ErrorHandlingMode.Ignore;
      else if (string.Equals(attribute.Value, "abort", StringComparison.OrdinalIgnoreCase))
        errorHandling.Mode = ErrorHandlingMode.Abort;
      else
        throw new CommandLineUsageException("Unexpected format. Use mode:ignore|abort");

      attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "log", StringComparison.OrdinalIgnoreCase));
      if (attribute != null) {
        errorHandling.WriteReportToLogFile = true;
        errorHandling.LogFilePath = attribute.Value;
      }
    }

    /// <summary>
    /// The switch value must be copy or move, and the first attribute must be name. Later
    /// attributes may only be attachas or override; anything else throws. Each call adds one entry,
    /// so several /database switches transfer several databases.
    /// </summary>
    public void ReadDatabase(ICommandLineOption option)
    {
      DatabaseTransferInfo database = null;
      if (string.Equals(option.Value, "copy", StringComparison.OrdinalIgnoreCase)) {
        database = new DatabaseTransferInfo();
        database.Operation = TransferOperation.Copy;
      } else if (string.Equals(option.Value, "move", StringComparison.OrdinalIgnoreCase)) {
        database = new DatabaseTransferInfo();
        database.Operation = TransferOperation.Move;
      }
      if (database == null)
        throw new CommandLineUsageException("Unexpected format. Use /database:copy|move");

      if (option.Attributes.Count == 0)
        throw new CommandLineUsageException("Unexpected format. Use /database:copy|move name:<name>");

      ICommandLineOption attribute = option.Attributes[0];
      if (string.Equals(attribute.Name, "name", StringComparison.OrdinalIgnoreCase))
        database.DatabaseName = attribute.Value;
      else
        throw new CommandLineUsageException("Unexpected format. Use /database:copy|move name:<name>");

      for (int index = 1; index < option.Attributes.Count; index++) {
        attribute = option.Attributes[index];
        if (string.Equals(attribute.Name, "attachas", StringComparison.OrdinalIgnoreCase))
          database.AttachAs = attribute.Value;
        else if (string.Equals(attribute.Name, "override", StringComparison.OrdinalIgnoreCase)) {
          // A number is tried first, and any nonzero integer means true. Example: "override:2"
          // gives true and "override:0" gives false. "override:True" falls through to
          // bool.TryParse, while "override:yes" fails both and throws.
          int intValue;
          if (int.TryParse(attribute.Value, out intValue))
            database.Override = Convert.ToBoolean(intValue);
          else {
            bool boolValue;
            if (bool.TryParse(attribute.Value, out boolValue))
              database.Override = boolValue;
            else
              throw new CommandLineUsageException("Unexpected format. Use override:true|false|0|1");
          }
        } else
          throw new CommandLineUsageException("Unexpected format. Use /database:copy|move name:<name> [attachas:<name>] [override:<name>]");
      }

      settings.Databases.Add(database);
    }

    /// <summary>
    /// Builds the source or target connection either from a server attribute or from one unnamed
    /// attribute holding a full connection string.
    /// </summary>
    public void ReadConnection(ICommandLineOption option)
    {
      bool isSource = false;
      if (string.Equals(option.Value, "source", StringComparison.OrdinalIgnoreCase))
        isSource = true;
      else if (!string.Equals(option.Value, "target", StringComparison.OrdinalIgnoreCase))
        throw new CommandLineUsageException("Unexpected format. Use /connection:source|target");

      SqlDataConnectionSupport connection = null;

      ICommandLineOption attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "server", StringComparison.OrdinalIgnoreCase));
      if (attribute == null) {
        // An attribute with an empty name is the raw connection string. It must be the only
        // attribute, so "server"-style extras alongside it are rejected.
        attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, string.Empty, StringComparison.OrdinalIgnoreCase));
        if ((attribute == null) || (option.Attributes.Count > 1))
          throw new CommandLineUsageException("Unexpected format. Use /connection:source|target server:<name> | <connection string>");

        connection = new SqlDataConnectionSupport();
        connection.ConnectionString = attribute.Value;
      } else {
        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        builder.DataSource = attribute.Value;

        attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "user", StringComparison.OrdinalIgnoreCase));
        // With no user attribute the connection uses Windows integrated security. With a user but
        // no password, Password is left unset in the builder.
        if (attribute == null)
          builder.IntegratedSecurity = true;
        else {
          builder.UserID = attribute.Value;

          attribute = option.Attributes.FirstOrDefault(o => string.Equals(o.Name, "password", StringComparison.OrdinalIgnoreCase));
          if (attribute != null)
            builder.Password = attribute.Value;
        }

        connection = new SqlDataConnectionSupport();
        connection.ConnectionString = builder.ToString();
      }

      if (isSource)
        settings.SourceConnection = connection;
      else
        settings.TargetConnection = connection;
    }
  }
  
}
