using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor.SqlServer.DatabaseManagement;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// A saved copy database project (a "DbTransferTemplate" XML file): the connections, shared folder, agent proxies,
  /// databases, logins and error handling, read into the copy's TransferDatabasesInfo (the /projfile switch of the
  /// transferdatabase command and the wizard's Load Project).
  /// </summary>
  internal class DbTransferTemplate
  {
    // The keys the project format encodes the proxy passwords with.
    private static readonly byte[] ShareKeyBytes = new byte[8];
    private static readonly byte[] WorkSpaceVectorBytes = new byte[8];

    private readonly TransferDatabasesInfo info;

    public DbTransferTemplate(TransferDatabasesInfo info)
    {
      Guard.ArgumentNotNull(info, "info");
      this.info = info;
    }

    /// <summary>Reads the project file into the copy's settings; the databases and logins it names are added to those there.</summary>
    public void LoadFromFile(string filePath)
    {
      XElement root = XDocument.Load(filePath).Root;
      if (root == null || root.Name.LocalName != "DbTransferTemplate")
        throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The file '{0}' is not a copy database project: its root element is not DbTransferTemplate.", filePath));

      string sourceString = Text(root, "SourceConnectionString");
      if (sourceString != null)
        info.SourceConnection = CreateConnection(filePath, Text(root, "SourceConnectionName"), sourceString);
      string targetString = Text(root, "TargetConnectionString");
      if (targetString != null)
        info.TargetConnection = CreateConnection(filePath, Text(root, "TargetConnectionName"), targetString);
      info.SharedFolder = Text(root, "SharedFolder") ?? info.SharedFolder;

      XElement sourceProxy = root.Element("SourceProxyAccount");
      if (sourceProxy != null)
      {
        info.SourceProxyAccount = ReadProxyAccount(sourceProxy);
        info.SourceOperatingSystemProxy = ReadOperatingSystemProxy(sourceProxy);
      }
      XElement targetProxy = root.Element("TargetProxyAccount");
      if (targetProxy != null)
      {
        info.TargetProxyAccount = ReadProxyAccount(targetProxy);
        info.TargetOperatingSystemProxy = ReadOperatingSystemProxy(targetProxy);
      }

      XElement databases = root.Element("Databases");
      if (databases != null)
        foreach (XElement database in databases.Elements("DatabaseInfo"))
          info.Databases.Add(ReadDatabase(database));

      string copyLogins = Text(root, "CopyLoginsMode");
      if (copyLogins != null)
        info.CopyLoginsMode = (CopyLoginsMode)Convert.ToInt32(copyLogins, CultureInfo.InvariantCulture);
      string showAll = Text(root, "ShowAllServerLogins");
      if (showAll != null)
        info.ShowAllServerLogins = Convert.ToBoolean(showAll, CultureInfo.InvariantCulture);
      XElement logins = root.Element("Logins");
      if (logins != null)
        foreach (XElement login in logins.Elements("Login"))
          info.Logins.Add(new TransferLoginInfo { SourceName = Text(login, "SourceName"), DestinationName = Text(login, "DestinationName") });

      XElement errors = root.Element("ErrorHandlingSettings");
      if (errors != null)
      {
        string handling = Text(errors, "ErrorHandlingType");
        if (handling != null)
          info.ErrorHandling.HandlingType = (ErrorHandlingMode)Convert.ToInt32(handling, CultureInfo.InvariantCulture);
        string writeReport = Text(errors, "WriteReportToLogFile");
        if (writeReport != null)
          info.ErrorHandling.WriteReportToLogFile = Convert.ToBoolean(writeReport, CultureInfo.InvariantCulture);
        info.ErrorHandling.LogFilePath = Text(errors, "LogFilePath") ?? info.ErrorHandling.LogFilePath;
      }
    }

    private static IDataConnectionSupport CreateConnection(string filePath, string name, string connectionString)
    {
      IDataConnection connection = SytaTorUtils.CreateConnection(Constants.SqlProviderId, Guid.Empty, filePath, null, connectionString,
        name, ConnectionCreationOptions.CreateNew | ConnectionCreationOptions.ShowOptionsDialog, false);
      return connection == null ? null : connection.ConnectionSupport;
    }

    private static ProxyAccountInfo ReadProxyAccount(XElement element)
    {
      string userName = Text(element, "UserName");
      if (userName == null)
        return null;
      string password = Text(element, "Password");
      return new ProxyAccountInfo
      {
        UserName = userName,
        Password = password == null ? null : MiscUtils.DecodeString(Encoding.Default.GetBytes(password), ShareKeyBytes, WorkSpaceVectorBytes)
      };
    }

    private static OperatingSystemProxy ReadOperatingSystemProxy(XElement element)
    {
      string name = Text(element, "OperatingSystemProxy");
      return name == null ? null : new OperatingSystemProxy { Name = name, Exists = true };
    }

    private static DatabaseOperationInfo ReadDatabase(XElement element)
    {
      var operation = new DatabaseOperationInfo
      {
        DatabaseName = Text(element, "Name"),
        AttachAs = Text(element, "AttachAs")
      };
      string kind = Text(element, "Operation");
      if (kind != null)
        operation.Operation = (TransferOperationTypes)Convert.ToInt32(kind, CultureInfo.InvariantCulture);
      string overrideTarget = Text(element, "Override");
      if (overrideTarget != null)
        operation.Override = Convert.ToBoolean(overrideTarget, CultureInfo.InvariantCulture);
      XElement target = element.Element("TargetDatabaseInfo");
      if (target != null && target.Element("Files") != null)
      {
        var files = new DatabaseFilesInfo(Text(target, "Name"), Text(target, "Owner"));
        foreach (XElement file in target.Element("Files").Elements("File"))
          files.Files.Add(new DatabaseFileInfo(Text(file, "Name"), Text(file, "Location"),
            (DatabaseFileTypes)Convert.ToInt32(Text(file, "Type") ?? "0", CultureInfo.InvariantCulture),
            Convert.ToDouble(Text(file, "Size") ?? "0", CultureInfo.InvariantCulture)));
        operation.TargetDatabaseInfo = files;
      }
      return operation;
    }

    /// <summary>The text of a child element; null when there is none or it is empty.</summary>
    private static string Text(XElement parent, string name)
    {
      XElement element = parent.Element(name);
      return element == null || element.IsEmpty ? null : element.Value;
    }
  }
}
