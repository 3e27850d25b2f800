using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ComponentModel.Design;
using System.Data;
using System.Text;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Devart.Common;
using Devart.Data.Salesforce;
using Devart.SSIS.SqlShim;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.Data;

namespace Devart.SSIS.Salesforce
{
  [DtsPipelineComponent(ComponentType = ComponentType.DestinationAdapter, DisplayName = SalesforceDestination.DisplayName, Description = SalesforceDestination.Description, IconResource = SalesforceDestination.IconResource, CurrentVersion = SalesforceDestination.CurrentVersion)]
  public class SalesforceDestination : DestinationComponent
  {
    internal const string DisplayName = "Devart Salesforce Destination";
    internal const string Description = "Loads or modifies data into an object of the Salesforce.";
    internal const string IconResource = "Devart.SSIS.Salesforce.Images.Destination.ico";
    internal const int CurrentVersion = 1;

    protected override int DefaultBatchSize
    {
      get
      {
        return 5000;
      }
    }

    protected override string ConnectionName
    {
      get
      {
        return "SalesforceConnectionManager";
      }
    }

    protected override string ConnectionType
    {
      get
      {
        return "QuadeNiaalesforce";
      }
    }

    protected override string ConnectionDescription
    {
      get
      {
        return "Devart Connection Manager for Salesforce connections";
      }
    }

    protected bool ParallelBatchProcessing
    {
      get
      {
        return (bool)ComponentMetaData.CustomPropertyCollection["ParallelBatchProcessing"].Value;
      }
    }

    private string AssignmentRuleId
    {
      get
      {
        return (string)ComponentMetaData.CustomPropertyCollection["Assignment Rule Id"].Value;
      }
    }

    protected int BufferSize
    {
      get
      {
        return (int)SsisHelpers.FindCustomProperty(ComponentMetaData, "BufferSize").Value;
      }
    }

    protected override void SetupIdColumn(IDTSOutputColumn100 column)
    {
      // The new record id is exposed as a Unicode string of length 18.
      column.SetDataTypeProperties(DataType.DT_WSTR, 18, 0, 0, 0);
    }
    
    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      IDTSCustomProperty100 p = ComponentMetaData.CustomPropertyCollection.New();
      p.Name = "BufferSize";
      // 10000 * 1024 = 10,240,000 bytes, about 10 MB.
      p.Value = 10000 * 1024;
      p.Description = "Specifies the max size of local buffer.";

      p = ComponentMetaData.CustomPropertyCollection.New();
      p.Name = "ExternalId";
      // Hidden until Action is set to Upsert. See SetComponentProperty.
      p.TypeConverter = "NOTBROWSABLE";
      p.Description = "Specifies external identifier field.";
      p.ExpressionType = DTSCustomPropertyExpressionType.CPET_NOTIFY;

      p = ComponentMetaData.CustomPropertyCollection.New();
      p.Name = "UseBulkApi";
      p.Value = true;
      p.Description = "Specifies whether to use Bulk API or SOAP API.";

      p = ComponentMetaData.CustomPropertyCollection.New();
      p.Name = "ParallelBatchProcessing";
      p.Value = true;
      p.Description = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";

      p = ComponentMetaData.CustomPropertyCollection.New();
      p.Name = "Assignment Rule Id";
      p.Description = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";

      ComponentMetaData.Version = CurrentVersion;
    }

    /// <summary>
    /// The method implements component upgrade.
    /// </summary>
    /// <param name="pipelineVersion">Version of the components.</param>
    public override void PerformUpgrade(int pipelineVersion)
    {
      // The version is read from the attribute on the runtime type, so a subclass is upgraded to
      // its own CurrentVersion.
      int version = ((DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
      if (ComponentMetaData.Version < version)
      {
        bool hasProperty_UseBulk = false;
        bool hasProperty_ParallelBatchProcessing = false;
        bool hasProperty_Assignment = false;
        // Existing properties are scanned by name first, so an upgrade never creates a second copy
        // of a property that is already there.
        for (int i = 0; i < ComponentMetaData.CustomPropertyCollection.Count; i++ )
        {
          IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection[i];
          if (property.Name == "UseBulkApi")
            hasProperty_UseBulk = true;
          else if (property.Name == "ParallelBatchProcessing")
            hasProperty_ParallelBatchProcessing = true;
          else if (property.Name == "Assignment Rule Id")
            hasProperty_Assignment = true;
        }

        if (!hasProperty_UseBulk)
        {
          IDTSCustomProperty100 p = ComponentMetaData.CustomPropertyCollection.New();
          p.Name = "UseBulkApi";
          p.Value = true;
          p.Description = "Specifies whether to use Bulk API or SOAP API.";
        }
        else
        {
          // An older layout may have hidden this property. Clearing the converter makes it visible
          // again in the designer.
          IDTSCustomProperty100 p = ComponentMetaData.CustomPropertyCollection["UseBulkApi"];
          if (p.TypeConverter == "NOTBROWSABLE")
            p.TypeConverter = string.Empty;
        }

        if (!hasProperty_ParallelBatchProcessing)
        {
          IDTSCustomProperty100 p = ComponentMetaData.CustomPropertyCollection.New();
          p.Name = "ParallelBatchProcessing";
          p.Description = "Determines whether multiple batches associated with a bulk load operation are processed by Salesforce in parallel or one at a time. The default is true.";
          p.Value = true;
        }
        else
        {
          IDTSCustomProperty100 p = ComponentMetaData.CustomPropertyCollection["ParallelBatchProcessing"];
          if (p.TypeConverter == "NOTBROWSABLE")
            p.TypeConverter = string.Empty;
        }

        // The assignment rule property has no default value. A null value reaches the loader as a
        // null string.
        if (!hasProperty_Assignment)
        {
          IDTSCustomProperty100 p = ComponentMetaData.CustomPropertyCollection.New();
          p.Name = "Assignment Rule Id";
          p.Description = "Specifies the ID of a specific assignment rule to run for the Case or Lead.";
        }
      }

      // The version is set even when no upgrade ran, so the check above passes only once.
      ComponentMetaData.Version = version;
    }
    
    public override IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue)
    {
      // The ExternalId property is only shown for Upsert. For any other action it is hidden, and
      // its stored value is ignored by PrepareLoader.
      if (String.Compare(propertyName, "Action", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        // This cast assumes the value for "Action" is already a DestinationAction. Any other type
        // throws before the base setter runs.
        if ((DestinationAction)propertyValue != DestinationAction.Upsert)
          ComponentMetaData.CustomPropertyCollection["ExternalId"].TypeConverter = "NOTBROWSABLE";
        else
          ComponentMetaData.CustomPropertyCollection["ExternalId"].TypeConverter = typeof(ExternalIdsList).AssemblyQualifiedName;
      }
      return base.SetComponentProperty(propertyName, propertyValue);
    }
    
    protected override void ProcessColumnInformation()
    {
      base.ProcessColumnInformation();

      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      IDTSInputColumnCollection100 icc = input.InputColumnCollection;
      IDTSExternalMetadataColumnCollection100 emc = input.ExternalMetadataColumnCollection;
      for (int i = 0; i < icc.Count; i++)
      {
        // columnsInfo is indexed in the same order as the input columns, so
        // base.ProcessColumnInformation must run first to fill it.
        SalesforceColumnInfo col = (SalesforceColumnInfo)columnsInfo[i];
        IDTSExternalMetadataColumn100 extCol = emc.FindObjectByID(icc[i].ExternalMetadataColumnID);
        // Columns with no RelationshipUpdateMode property keep their default RelType. The
        // exception is swallowed on purpose.
        try
        {
          col.RelType = (RelationshipUpdateType)extCol.CustomPropertyCollection["RelationshipUpdateMode"].Value;
        }
        catch 
        { 
        }

        if (col.RelType != RelationshipUpdateType.None)
        {
          // ExternalId relations take the target field from the "ExternalId" property. Every other
          // non-simple mode takes it from "CachedId".
          string propName = (col.RelType == RelationshipUpdateType.ExternalId) ? "ExternalId" : "CachedId";
          string externalId = (string)extCol.CustomPropertyCollection[propName].Value;

          col.ExternalFieldName = externalId;
          col.ReferenceObject = (string)extCol.CustomPropertyCollection["ReferencedObject"].Value;
        }
      }
    }


    protected override Devart.SSIS.SqlShim.ColumnInfo CreateColumnInfo()
    {
        return new SalesforceColumnInfo();
    }

    protected override DataLoader CreateLoader()
    {
      // Bulk API is the default when the property is missing or has no value, for example in
      // metadata written before the property existed.
      bool useBulkApi = true;
      IDTSCustomProperty100 p = SsisHelpers.FindCustomProperty(ComponentMetaData, "UseBulkApi");
      if (p != null && p.Value != null)
        useBulkApi = Convert.ToBoolean(p.Value);

      return new SalesforceLoader(ObjectName, (SalesforceConnection2)connection, useBulkApi);
    }

    protected override DataLoader PrepareLoader()
    {
      SalesforceLoader skfLdr = (SalesforceLoader)CreateLoader();
      skfLdr.Mode = GetLoaderMode(Action);
      skfLdr.BufferSize = BufferSize;
      // The batch size is computed after Mode is set, because GetBatchSize depends on the mode.
      skfLdr.BatchSize = GetBatchSize(skfLdr);
      skfLdr.ParallelBatchProcessing = ParallelBatchProcessing;
      skfLdr.AssignmentRuleId = AssignmentRuleId;

      string extIdProp = string.Empty;
      if (skfLdr.Mode == SalesforceLoaderMode.Upsert)
        extIdProp = (string)ComponentMetaData.CustomPropertyCollection["ExternalId"].Value;

      for (int i = 0; i < columnsInfo.Count; i++)
      {
        SalesforceColumnInfo sqlCol = (SalesforceColumnInfo)columnsInfo[i];
        // A lookup column is added by referenced object and external field only when it has a
        // field name and is in ExternalId mode. Every other column is added as a plain typed
        // field.
        if (!string.IsNullOrEmpty(sqlCol.ExternalFieldName) && sqlCol.RelType == RelationshipUpdateType.ExternalId)
          skfLdr.Columns.AddColumn(sqlCol.ColumnName, sqlCol.ReferenceObject, sqlCol.ExternalFieldName);
        else
        {
          // A column is flagged as the upsert key only when its name matches the ExternalId
          // property exactly.
          bool isExtIdColumn = (skfLdr.Mode == SalesforceLoaderMode.Upsert && sqlCol.ColumnName == extIdProp);
          skfLdr.Columns.AddColumn(sqlCol.ColumnName, ToSalesforceType(sqlCol.DataType), isExtIdColumn);
        }
      }

      return skfLdr;
    }

    protected override void ProcessResults(PipelineBuffer buffer, IDTSOutput100 output, IDTSOutput100 errorOutput, bool redirect)
    {
      LoginResponse[] loaderResults = null;
      // Closing the loader sends any rows still queued and makes the per-row results available.
      try
      {
        loader.Load();
        loaderResults = ((SalesforceLoader)loader).GetResults();
      }
      catch (Devart.Data.Salesforce.BulkLoadException)
      {
        loaderResults = ((SalesforceLoader)loader).GetResults();
      }
      
      // Every input row must have exactly one result, because the loop below walks the buffer and
      // the results in step. A count mismatch would send a result to the wrong row, so the run
      // stops here.
      if (loaderResults.Length != buffer.RowCount)
      {        
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "Loader returned invalid number of results.", "", 0, out cancel);
        throw new InvalidOperationException("Loader returned invalid number of results.");
      }

      StringBuilder sb = new StringBuilder();
      int errorCode = -1;
      uint successRows = 0;
      // The buffer is rewound so that row i lines up with loaderResults[i]. Each pass ends with
      // NextRow, so this stays true even for rows that are not directed anywhere.
      buffer.CurrentRow = 0;
      for (int i = 0; i < loaderResults.Length; i++)
      {
        LoginResponse result = loaderResults[i];
        // Failed rows are redirected with error code 1. -1 is only a placeholder for valid rows.
        errorCode = result.IsValid ? -1 : 1;
        if (result.IsValid)
        {
          successRows++;
          // recordId is -1 when no id output column is set up. Successful rows then get no new id
          // and are not directed to the output.
          if (recordId != -1)
          {                   
            buffer[recordId] = result.Token;
            buffer.DirectRow(output.ID);
          }
        }        

        if (!result.IsValid)
        {
          if (redirect)
          {
            if (errorDescIdx != -1)
              buffer[errorDescIdx] = result.IsValid ? string.Empty : ((result.Message == null || result.Message.Length <= ErrorDescLenght) ? result.Message : result.Message.Substring(0, ErrorDescLenght));

            buffer.DirectErrorRow(errorOutput.ID, errorCode, -1);
          }
          else
            sb.Append("\r\n" + result.Message);
        }

        buffer.NextRow();
      }

      // detailed information will be displayed as error description in global errors collection
      if (sb.Length > 0)
        throw new InvalidOperationException(sb.ToString());
    }

    protected override DTSValidationStatus CheckAction()
    {
      return DTSValidationStatus.VS_ISVALID;
    }
    
    private SalesforceLoaderMode GetLoaderMode(DestinationAction action)
    {
      switch (action)
      {
        case DestinationAction.Insert:
          return SalesforceLoaderMode.Insert;
        case DestinationAction.Update:
          return SalesforceLoaderMode.Update;
        case DestinationAction.Delete:
          return SalesforceLoaderMode.Delete;
        case DestinationAction.Upsert:
          return SalesforceLoaderMode.Upsert;
        case DestinationAction.HardDelete:
          return SalesforceLoaderMode.HardDelete;
        default:
          // Every DestinationAction value that has no loader mode is rejected here at run time.
          throw new InvalidOperationException(string.Format("Salesforce Loader mode '{0}' is not supported.", action.ToString()));
      }
    }

    /// <summary>
    /// Maps a CLR type to a field type. Decimal and Double both become Double, and byte[] becomes
    /// Binary. Any other type throws NotSupportedException.
    /// </summary>
    internal static SalesforceType ToSalesforceType(Type dataType)
    {
      switch (Type.GetTypeCode(dataType))
      {
        case TypeCode.String:
          return SalesforceType.String;
        case TypeCode.Int32:
          return SalesforceType.Int;
        case TypeCode.Double:
        case TypeCode.Decimal:
          return SalesforceType.Double;
        case TypeCode.Boolean:
          return SalesforceType.Boolean;
        case TypeCode.Byte:
          return SalesforceType.Byte;
        case TypeCode.DateTime:
          return SalesforceType.DateTime;
        default:
          if (dataType == typeof(byte[]))
            return SalesforceType.Binary;
          throw new NotSupportedException(string.Format("Unexpected Type '{0}'.", dataType));
      }
    }

    /// <summary>
    /// Maps a pipeline data type to a field type. DT_I8, DT_UI4, DT_UI8, DT_DECIMAL and DT_NUMERIC
    /// become Double, so integer values above 2^53 can lose precision. Unlisted types throw.
    /// </summary>
    internal static SalesforceType ToSalesforceType(DataType skfType)
    {
      switch (skfType)
      {
        case DataType.DT_BOOL:
          return SalesforceType.Boolean;
        case DataType.DT_BYTES:
          return SalesforceType.Binary;
        case DataType.DT_DATE:
        case DataType.DT_DBDATE:
          return SalesforceType.Date;
        case DataType.DT_DBTIME:
        case DataType.DT_DBTIME2:
          return SalesforceType.Time;
        case DataType.DT_DBTIMESTAMP:
        case DataType.DT_DBTIMESTAMPOFFSET:
        case DataType.DT_DBTIMESTAMP2:
          return SalesforceType.DateTime;
        case DataType.DT_DECIMAL:
          return SalesforceType.Double;
        case DataType.DT_I1:
          return SalesforceType.Byte;
        case DataType.DT_I2:
        case DataType.DT_I4:
          return SalesforceType.Int;
        case DataType.DT_I8:
          return SalesforceType.Double;
        case DataType.DT_IMAGE:
          return SalesforceType.Binary;
        case DataType.DT_NTEXT:
          return SalesforceType.String;
        case DataType.DT_NUMERIC:
          return SalesforceType.Double;
        case DataType.DT_R4:
        case DataType.DT_R8:
          return SalesforceType.Double;
        case DataType.DT_STR:
        case DataType.DT_TEXT:
          return SalesforceType.String;
        case DataType.DT_UI1:
        case DataType.DT_UI2:
          return SalesforceType.Int;
        case DataType.DT_UI4:
        case DataType.DT_UI8:
          return SalesforceType.Double;
        case DataType.DT_WSTR:
          return SalesforceType.String;
        default:
          throw new NotSupportedException();
      }
    }

    private int GetBatchSize(SalesforceLoader loader)
    {
      // Deletes from ContentFolder are sent one record per batch. Every other case uses the
      // configured BatchSize.
      if (loader.Mode == SalesforceLoaderMode.Delete &&
        "ContentFolder".Equals(loader.TableName, StringComparison.InvariantCultureIgnoreCase))
        return 1;

      return BatchSize;
    }

    /// <summary>
    /// Gets Helper class.
    /// </summary>
    internal override ComponentBase Helper
    {
      get { return SalesforceConnectionManagerInfo.Instance; }
    }

    internal string[] GetFlaggedColumnNames(string tableName)
    {
      List<string> result = new List<string>();

      string fullNmae = null;
      // When tableName is null or empty, the component's ObjectName is used instead. If both are
      // empty, an empty array is returned without querying the schema.
      if (!string.IsNullOrEmpty(tableName))
        fullNmae = tableName;
      else
        fullNmae = ObjectName;

      if (!string.IsNullOrEmpty(fullNmae))
      {
        DataTable columnsSchema = ((SalesforceConnection2)connection).GetSchema("Columns", new string[] { fullNmae });
        foreach (DataRow colRow in columnsSchema.Rows)
        {
          // A column is listed only when every bit of the mask is set in its Flags value.
          int flags = (int)colRow["Flags"];
          if ((flags & ErrorDescLenght) == ErrorDescLenght)
            result.Add((string)colRow["Name"]);
        }
      }

      return result.ToArray();
    }

    internal class ExternalIdsList : ValueTypeConverter
    {
#if SSIS_DESIGNER
      /// <summary>
      /// Feeds the ExternalId dropdown. When no component metadata is found, the list is empty.
      /// </summary>
      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        string[] values = new string[0];

        IDTSComponentMetaData100 componentMetacata = DesignHelper.GetMetaData(context);
        IDesignerHost service = DesignHelper.GetService(context);

        if (componentMetacata != null)
        {
          try
          {
            // The designer stores the live component object in the "DesignObject" property. Its
            // connection is opened only long enough to read the column schema.
            SalesforceDestination destination = (SalesforceDestination)componentMetacata.CustomPropertyCollection["DesignObject"].Value;

            Connections connections = ((IDtsConnectionService)service.GetService(typeof(IDtsConnectionService))).GetConnections();
            // Connections are attached only for this lookup. The finally block detaches them even
            // when the lookup throws.
            DesignHelper.SetConnections(componentMetacata, connections);

            destination.AcquireConnections(null);
            try
            {
              values = destination.GetFlaggedColumnNames(null);
            }
            finally
            {
              destination.ReleaseConnections();
            }
          }
          catch (Exception ex)
          {   
            throw ex;            
          }
          finally
          {
            DesignHelper.ResetConnections(componentMetacata);
          }
        }

        return new StandardValuesCollection(values);
      }
#endif
    }
  }
}
