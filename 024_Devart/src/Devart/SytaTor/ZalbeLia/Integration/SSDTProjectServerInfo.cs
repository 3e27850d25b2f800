/*
 * Exposes an SSDT project's target database name and Azure flag as server properties for the SQL
 * provider. The project's schema model platform is read by reflection and mapped to a version
 * number. Property access is by name: only "TargetDatabaseName" can be read, set and reported as
 * supported. "IsSqlAzure" can be read but is not reported as supported.
 */
using System;
using Devart.SytaTor.Data;
using Devart.Shell;
using System.Reflection;
using EnvDTE;
using EnvDTE80;

namespace Devart.SytaTor.ZalbeLia.Integration
{
  class SSDTProjectServerInfo : IServerInformation, IPropertyProvider
  {
    Project native;
    string targetDatabase;
    string defaultSchema;
    bool isAzure;

    #region IPropertyProvider Members

    public string ServerVersion
    {
      // Reading ServerVersion throws; the numeric version is kept in ServerVersionNumber.
      get { throw new NotImplementedException(); }
    }

    public int ServerVersionNumber
    {
      get;
      private set;
    }

    public Guid Provider
    {
      get { return Devart.Shell.Constants.SqlProviderId; }
    }

    #endregion


    private void SolutionEvents_ProjectRenamed(Project project, string oldName)
    {
      // Rename notices for other projects are ignored. For this project, the target database
      // follows the new project name.
      if (project != native)
        return;
      targetDatabase = project.Name;
    }

    #region IServerInformation Members

    public void Refresh(IDbConnectionExtension connection)
    {
      throw new NotImplementedException();
    }

    public object GetProperty(string propertyName, params object[] args)
    {
      return GetProperty(propertyName);
    }

    public object GetProperty(string propertyName)
    {
      if (propertyName == "TargetDatabaseName")
        return targetDatabase;
      else if (propertyName == "IsSqlAzure")
        return isAzure;
      else
        return null;
    }

    public bool IsPropertySupported(string propertyName)
    {
      if (propertyName == "TargetDatabaseName")
        return true;
      return false;
    }

    public void SetProperty(string propertyName, object value)
    {
      // Other names are ignored. A value that is not a string, other than null, throws
      // InvalidCastException.
      if (propertyName == "TargetDatabaseName")
        targetDatabase = (string)value;

    }

    #endregion

    private int GetServerVersion(Project native)
    {
      // If any reflection step finds nothing, the version falls back to 12000000, the same value
      // as "Sql120".
      if (native.Object == null)
        return 12000000;

      PropertyInfo p = native.Object.GetType().GetProperty("DataSchemaModel");
      if (p == null)
        return 12000000;

      var model = p.GetValue(native.Object, new object[0]);
      if (model == null)
        return 12000000;

      // This throws if the model type has no Platform property, unlike the null checks on the
      // earlier steps.
      object platform = model.GetType().GetProperty("Platform").GetValue(model, new object[0]);
      if (platform == null)
        return 12000000;

      string platformStr = platform.ToString();
      switch (platformStr)
      {
        case "Sql90":
          return 9000000;
        case "Sql100":
          return 10000000;
        case "Sql110":
          return 11000000;
        case "Sql120":
          return 12000000;
        default:
          // Only an unrecognised platform can set isAzure. For example, "SqlAzureV12" sets it to
          // true and still yields 12000000.
          isAzure = platformStr.StartsWith("SqlAzure");
          return 12000000;

      }
    }

    public int GetServerVersionNumber(string serverVersion)
    {
      throw new NotImplementedException();
    }
  }
}
