using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's connection string builder (PgSqlConnectionStringBuilder derives from it): its typed properties keep their values in the connection string.</summary>
  internal abstract class ConnectionStringBuilderBase : DbConnectionStringBuilder
  {
    /// <summary>Keeps a keyword's value in the connection string (a property's setter calls it after its checks).</summary>
    protected void SetValue(string keyword, object value)
    {
      if (value == null)
        base.Remove(keyword);
      else
        base[keyword] = value;
    }

    public virtual bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly) { return EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder); }

    /// <summary>The statements run on every open of the connection, and once on its first open.</summary>
    protected string initializationCommand = "";
    protected string runOnceCommand = "";

    public string GetInitializationCommands()
    {
      return initializationCommand;
    }

    public void SetInitializationCommands(string value)
    {
      SetValue("Initialization Command", value);
      initializationCommand = value ?? "";
    }

    public string GetRunOnceCommands()
    {
      return runOnceCommand;
    }

    public void SetRunOnceCommands(string value)
    {
      SetValue("Run Once Command", value);
      runOnceCommand = value ?? "";
    }

    private System.Collections.Hashtable propertyDescriptors;

    /// <summary>The builder's property descriptors, made again on the next read once dropped.</summary>
    protected System.Collections.Hashtable PropertyDescriptors
    {
      get { return propertyDescriptors ?? (propertyDescriptors = new System.Collections.Hashtable()); }
    }

    protected void ResetPropertyDescriptors()
    {
      propertyDescriptors = null;
    }
  }
}
