/*
 * Forms the base of an SSIS pipeline component that has exactly one runtime connection and a fixed
 * set of inputs and outputs. ProvideComponentProperties resets the metadata, stores the component
 * itself in a hidden "DesignObject" property and creates the connection slot. AcquireConnections
 * fills the connection from slot 0, and ReleaseConnections hands it back. Between those two calls,
 * GetTables and AcquireSchemaTable read table names and column schema through the connection.
 * Errors are sent to SSIS through OnError and then thrown.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Data.Common;
using System.ComponentModel;

namespace Devart.SSIS.SqlShim
{
  public abstract class BaseComponent : PipelineComponent
  {
    protected IDbConnection connection;
    protected DataTable schema;

    protected abstract string ConnectionName { get; }
    protected abstract string ConnectionType { get; }
    protected abstract string ConnectionDescription { get; }
    internal abstract Devart.SSIS.Common.ComponentDescriptor Helper { get; }

    public override void Initialize()
    {
      base.Initialize();

      try
      {
        // Any failure here is ignored, so Initialize still finishes when the property cannot be
        // set.
        ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
      }
      catch
      {
      }
    }

    public override void ProvideComponentProperties()
    {
      // Reset the component
      RemoveAllInputsOutputsAndCustomProperties();
      ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

      // Create the design object that is used in the UITypeEditor
      IDTSCustomProperty100 customDesignProperty = ComponentMetaData.CustomPropertyCollection.New();
      customDesignProperty.Name = "DesignObject";
      customDesignProperty.Value = this;
      // "NOTBROWSABLE" keeps this property out of the property grid.
      customDesignProperty.TypeConverter = "NOTBROWSABLE";

      // Create the one and only RuntimeConnection
      ComponentMetaData.RuntimeConnectionCollection.RemoveAll();
      // Only this single connection is created, and the connection methods read it at index 0.
      IDTSRuntimeConnection100 newRuntimeConnection = ComponentMetaData.RuntimeConnectionCollection.New();
      newRuntimeConnection.Name = ConnectionName;
      newRuntimeConnection.Description = ConnectionDescription;
    }

    public override void AcquireConnections(object transaction)
    {
      IDTSConnectionManager100 cm = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
      if (cm == null)
      {
        OnError("No ConnectionManager specified.");
        throw new System.Exception("No ConnectionManager specified.");
      }
      ConnectionManager connectionManager = DtsConvert.GetWrapper(cm);

      // The comparison is ordinal and case-sensitive, so the creation name must match
      // ConnectionType exactly.
      if (connectionManager.CreationName != ConnectionType)
      {
        OnError("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", 
          connectionManager.CreationName, ConnectionType);
        throw new System.Exception(ComponentText.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", 
          connectionManager.CreationName, ConnectionType));
      }

      // The stored connection is what GetTables and AcquireSchemaTable use until it is released.
      connection = (IDbConnection)cm.AcquireConnection(null);
    }

    public override void ReleaseConnections()
    {
      IDTSConnectionManager100 cm = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
      // The field is cleared even when no manager is attached.
      if (cm != null)
        cm.ReleaseConnection(connection);
      connection = null;
    }

    public override void PerformUpgrade(int pipelineVersion)
    {
      DtsPipelineComponentAttribute ourattribute = (DtsPipelineComponentAttribute)DtsPipelineComponentAttribute.GetCustomAttribute(GetType(), typeof(DtsPipelineComponentAttribute), false);

      int currentversion = ourattribute.CurrentVersion;
      // The stored version is set to the attribute's CurrentVersion, whatever pipelineVersion is
      // passed in.
      ComponentMetaData.Version = currentversion;
    }

    public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
    {
      // Adding or removing any input or output throws this same HRESULT, which keeps the layout
      // fixed.
      throw new PipelineComponentHResultException(-1071611889);
    }

    public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
    {
      throw new PipelineComponentHResultException(-1071611889);
    }

    public override void DeleteInput(int inputID)
    {
      throw new PipelineComponentHResultException(-1071611889);
    }

    public override void DeleteOutput(int outputID)
    {
      throw new PipelineComponentHResultException(-1071611889);
    }

    virtual internal string[] GetTables()
    {
      List<string> tableList = new List<string>();
      // GetSchema exists only on DbConnection, so any other connection type yields an empty array.
      DbConnection connection = this.connection as DbConnection;
      if (connection != null)
      {
        using (DataTable Objects = connection.GetSchema("Tables", null))
        {
          foreach (DataRow r in Objects.Rows)
          {
            // When the "Schema" column exists and holds a value, the quoted schema is put in
            // front. For example, schema "dbo" and table "Orders" give QuoteName("dbo") + "." +
            // QuoteName("Orders").
            string namestring = Helper.QuoteName((string)r["Name"]);
            if (Objects.Columns.Contains("Schema"))
            {
              string schemaname = r["Schema"] as string;
              if (schemaname != null)
                namestring = Helper.QuoteName(schemaname) + "." + namestring;
            }
            tableList.Add(namestring);
          }
        }
      }

      return tableList.ToArray();
    }

    protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
    {
      // With useCache true, the first schema read is reused even when CommandText differs.
      if (useCache && schema != null) return;
      if (connection == null)
      {
        OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n"
        + " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
        throw new System.InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n"
              + " If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
      }
      IDbCommand cmd = connection.CreateCommand();
      cmd.CommandText = CommandText;
      IDataReader rdr = null;
      try
      {
        // SchemaOnly returns column metadata without reading any rows.
        rdr = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
        schema = rdr.GetSchemaTable();
      }
      catch (System.Exception e)
      {
        OnError("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message);
        throw new System.InvalidOperationException(ComponentText.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", e.Message));
      }
      finally
      {
        // The reader is closed and the command disposed on both success and failure.
        if (rdr != null && !rdr.IsClosed)
          rdr.Close();
        cmd.Dispose();
      }
    }

    protected void OnError(string msg, params object[] args)
    {
      // Formatting happens only when arguments are given, so a message that contains literal
      // braces but has no arguments is passed on unchanged.
      if (args.Length > 0)
        msg = string.Format(msg, args);
      bool cancel;
      ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, string.Empty, 0, out cancel);
    }

    protected void OnWarning(string msg, params object[] args)
    {
      if (args.Length > 0)
        msg = string.Format(msg, args);

      ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
    }
  }
}
