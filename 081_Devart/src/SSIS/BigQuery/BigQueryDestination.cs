/*
 * Writes rows from an SSIS data flow into a BigQuery table, either as a bulk CSV import staged in
 * Cloud Storage or through a regular loader that inserts, updates or deletes. Design-time setup
 * adds the UploadBatchSize and BulkInsert properties and clears output 1. Validation rejects a
 * bulk insert whose connection manager has no bucket name. PrepareLoader builds a loader for the
 * chosen Action and column list, and ProcessResults runs it per buffer. For loaders that report
 * per-row errors, ProcessResults then routes each row to the error output or to output 1. The
 * table name comes from ObjectName, and when no dataset is given it falls back to the connection
 * string's dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.SSIS.SqlShim;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

using Devart.Common;
using Devart.Data;
using Devart.Data.BigQuery;
using Devart.SSIS.BigQuery.Properties;
using Devart.SSIS.Common;

using Exception = System.Exception;

namespace Devart.SSIS.BigQuery
{
	[Microsoft.SqlServer.Dts.Pipeline.DtsPipelineComponent(
		ComponentType = ComponentType.DestinationAdapter,
		DisplayName = "Devart BigQuery Destination",
		Description = "Loads or modifies data into an object of the BigQuery.",
		IconResource = "Devart.SSIS.BigQuery.Images.Destination.ico",
		CurrentVersion = 0)]
	public class BigQueryDestination : SqlShim.DestinationComponent
	{
		internal const string ComponentDisplayName = "Devart BigQuery Destination";
		internal const string ComponentDescription = "Loads or modifies data into an object of the BigQuery.";
		internal const string IconResourceName = "Devart.SSIS.BigQuery.Images.Destination.ico";
		/// <summary>
		/// 31457280 is 30 × 1024 × 1024, one tenth of the DefaultBatchSize value below.
		/// </summary>
		internal const int DefaultUploadBatchSize = 31457280;

		protected override int DefaultBatchSize
		{
			get
			{
				return 314572800;
			}
		}

        protected override string ConnectionName
        {
            get
            {
                return "BigQueryConnectionManager";
            }
        }

	    protected override string ConnectionType
	    {
	        get
	        {
	            return "DevartBigQuery";
	        }
	    }

        protected override string ConnectionDescription
        {
            get
            {
                return "Devart Connection Manager for BigQuery connections";
            }
        }

        /// <summary>
        /// The cast to int relies on the property having been created with an int default in
        /// ProvideComponentProperties.
        /// </summary>
        protected int UploadBatchSize
		{
			get
			{
				return (int)PropertyHelper.a(base.ComponentMetaData, "UploadBatchSize").Value;
			}
		}

		protected bool BulkInsert
		{
			get
			{
				return (bool)PropertyHelper.a(base.ComponentMetaData, "BulkInsert").Value;
			}
		}

		protected override string SchemaQuery
		{
			get
			{
                return string.Format("SELECT * FROM {0}", GetTableName());
            }
        }

		public override void ProvideComponentProperties()
		{
			base.ProvideComponentProperties();
			// This overrides the description of the BatchSize property created by the base class,
			// since here it only matters for bulk inserts.
			PropertyHelper.a(base.ComponentMetaData, "BatchSize").Description = "The max size of data uploaded to Google Cloud Storage before actually starting import." + @"This property is applied only if BulkInsert = True.";
			IDTSCustomProperty100 customProperty = base.ComponentMetaData.CustomPropertyCollection.New();
			customProperty.Name = "UploadBatchSize";
			customProperty.Description = "The max size of data, placed to one CSV file before uploading this file to Google Cloud Storage and starting to write data to a new CSV file." + @"This property is applied only if BulkInsert = True.";
			customProperty.Value = DefaultUploadBatchSize;
			customProperty = base.ComponentMetaData.CustomPropertyCollection.New();
			customProperty.Name = "BulkInsert";
			customProperty.Description = "When this property is set to true, and the Action is set to Insert," + 
			" Devart BigQuery Destination uploads data to Google Cloud Storage as CSV files to import large volumes of data with the highest performance.";
			customProperty.Value = true;
			// Output 1 starts with no columns. ProcessColumnInformation later maps any columns
			// added to it back to input buffer positions.
			base.ComponentMetaData.OutputCollection[1].OutputColumnCollection.RemoveAll();
		}

        protected override void SetupIdColumn(IDTSOutputColumn100 column)
        {
            // Id values are exposed as Unicode strings of length 200.
            column.SetDataTypeProperties(DataType.DT_WSTR, 200, 0, 0, 0);
        }


        public override DTSValidationStatus Validate()
        {
            var baseResult = base.Validate();
            // Base failures are returned first, so the bucket check only runs on an otherwise
            // valid component.
            if (baseResult != DTSValidationStatus.VS_ISVALID)
                return baseResult;

            // With no connection manager assigned, the bucket check is skipped and the base result
            // stands.
            if (base.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null)
            {
                Microsoft.SqlServer.Dts.Runtime.Wrapper.IDTSConnectionManager100 cm = base.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
                ConnectionManager connMgr = DtsConvert.GetWrapper(cm);
                // The cast throws InvalidCastException if the connection manager wraps anything
                // other than a BigQueryConnectionManager.
                BigQueryConnectionManager bqConnmgr = ((BigQueryConnectionManager)connMgr.InnerObject);
                // Only bulk inserts need a bucket, because only the bulk loader uploads to Cloud
                // Storage.
                if (Action == SqlShim.DestinationAction.Insert && BulkInsert && string.IsNullOrEmpty(bqConnmgr.CloudStorageBucketName))
                {
                    OnError("The name of the Cloud Storage bucket is not specified.");
                    return DTSValidationStatus.VS_ISBROKEN;
                }
            }
           
            return baseResult;
        }

        protected override void ProcessColumnInformation()
        {
            base.ProcessColumnInformation();

            IDTSOutput100 output = ComponentMetaData.OutputCollection[1];
            // An unattached or empty output 1 needs no buffer mapping.
            if (output.IsAttached && output.OutputColumnCollection.Count > 0)
            {
                var exOutput = output.ExternalMetadataColumnCollection;
                for (int i = 0; i < output.OutputColumnCollection.Count; i++)
                {
                    // Each output column is matched through its external metadata column to the
                    // columnsInfo entry whose c equals that column's name. Columns with no
                    // matching entry are left unmapped.
                    IDTSExternalMetadataColumn100 exColumn = exOutput.FindObjectByID(output.OutputColumnCollection[i].ExternalMetadataColumnID);
                    var columnInfo = columnsInfo.FirstOrDefault(column => column.c == exColumn.Name);
                    if (columnInfo != null)
                    {
                        try
                        {
                            // ctq receives the input buffer index of the column with the same
                            // LineageID. Lookup failures are rethrown with that LineageID in the
                            // message.
                            columnInfo.ctq = BufferManager.FindColumnByLineageID(ComponentMetaData.InputCollection[0].Buffer, output.OutputColumnCollection[i].LineageID);
                        }
                        catch (Exception e)
                        {
                            throw new InvalidOperationException(Localizer.a("Cannot find the column with LineageID {0} in input buffer.", output.OutputColumnCollection[i].LineageID.ToString()), e);
                        }
                    }
                }
            }
        }

        private string GetTableName()
        {
          // With "p.ds.tbl", the table comes from "tbl" and the schema from "ds", and "p" is
          // ignored. With just "tbl", the schema is the connection string's DataSetId, and if that
          // is empty only the table name is returned.
          string[] name = ObjectName.Split('.');

          string table;
          string schema;

          if (name.Length > 1)
          {
            table = BigQueryReservedWords.a(name[name.Length - 1]);
            schema = BigQueryReservedWords.a(name[name.Length - 2]);
          }
          else
          {
            table = BigQueryReservedWords.a(name[0]);
            var connStrBuilder = new Data.BigQuery.BigQueryConnectionStringBuilder(connection.ConnectionString);
            schema = connStrBuilder.DataSetId;
          }

          return string.IsNullOrEmpty(schema) ? BigQueryReservedWords.b(table, false) : BigQueryReservedWords.b(schema, false) + "." + BigQueryReservedWords.b(table, false);
        }

        protected override ILoader CreateLoader()
		{
			// The bulk path is taken only for Insert with BulkInsert true. Every other combination
			// falls through to BigQueryLoader.
			if (Action == DestinationAction.Insert && BulkInsert)
			{
				IDTSConnectionManager100 cm = base.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
				ConnectionManager connMgr = DtsConvert.GetWrapper(cm);
				BigQueryConnectionManager bqConnmgr = (BigQueryConnectionManager)connMgr.InnerObject;

				var result = new BigQueryBulkLoader(GetTableName(), (BigQueryConnection)connection);

				// BatchSize, UploadBatchSize and the connection manager's bucket name are passed
				// to the bulk loader.
				result.b(BatchSize);
				result.a(UploadBatchSize);
				result.b(bqConnmgr.CloudStorageBucketName);
				// One column is registered per columnsInfo entry, in list order, with its e value
				// converted.
				for (int i = 0; i < columnsInfo.Count; i++)
				{
					var dbType = PropertyHelper.a(columnsInfo[i].e);
					result.l().a(columnsInfo[i].c, dbType, 0, 0, 0);
				}
				return result;
			}

			var loader = new BigQueryLoader(GetTableName(), (BigQueryConnection)connection);
			((LoaderBase)loader).a(1);
            // An Action outside these three cases leaves the loader mode untouched.
            switch (Action)
            {
                case SqlShim.DestinationAction.Insert:
                    ((LoaderBase)loader).a(LoaderMode.Insert);
                    break;
                case SqlShim.DestinationAction.Update:
                    ((LoaderBase)loader).a(LoaderMode.Update);
                    break;
                case SqlShim.DestinationAction.Delete:
                    ((LoaderBase)loader).a(LoaderMode.Delete);
                    break;
            }

			var keyColumns = new List<string>();
			for (int i = 0; i < columnsInfo.Count; i++)
			{
				loader.g().a(columnsInfo[i].c, PropertyHelper.a(columnsInfo[i].e), 0, 0, 0);
				// Entries whose f is true are collected and passed to the loader as the key
				// columns.
				if (columnsInfo[i].f)
					keyColumns.Add(columnsInfo[i].c);
			}

			loader.a(keyColumns.ToArray());

			return loader;
		}

		protected override ILoader PrepareLoader()
		{
			// Each call builds a fresh loader, so loader settings reflect the current properties
			// and columns.
			return CreateLoader();
		}



		protected override void ProcessResults(PipelineBuffer buffer, IDTSOutput100 output, IDTSOutput100 errorOutput, bool redirect)
		{
            try
            {
                loader.hg();
			}
			catch (LoadException)
			{
				// With redirect on and a loader that reports per-row errors, a failed load is not
				// raised; its rows are sent to the error output below instead.
				if (!redirect || !(loader is ErrorAwareLoader))
				{
					string message = "Load failed.";
					var errors = ((LoaderBase)loader).h().Where(error => !error.b && !string.IsNullOrEmpty(error.c)).ToArray();
					if(errors.Length > 0)
					{
						message += "Errors:";
						foreach (var i in errors)
							message += Environment.NewLine + i.c;
					}
					throw new Exception(message);
				}
			}

			// The i-th entry of the error array is applied to the current buffer row, and the
			// buffer advances once per entry. An entry with text goes to the error output.
			// Otherwise the row's mapped columns are copied to their ctq positions and the row
			// goes to output 1. When output is null, a row without error text is only skipped.
			if (loader is ErrorAwareLoader)
			{
				var errors = ((LoaderBase)loader).h();
				for (int i = 0; i < errors.Length; i++)
				{
					if (errors[i].c != null)
					{
						// errorDescIdx of -1 means there is no description column. For example,
						// with ErrorDescLenght 10, a 25-character error keeps its first 10
						// characters.
						if (errorDescIdx != -1)
							buffer[errorDescIdx] = errors[i].c.Length > ErrorDescLenght ? errors[i].c.Substring(0, ErrorDescLenght) : errors[i].c;
						buffer.DirectErrorRow(errorOutput.ID, -1, -1);
					}
					else if (output != null)
					{
						foreach (var column in columnsInfo.Where(c => c.ctq >= 0))
							PropertyHelper.a(buffer, column.ctq, column.e, PropertyHelper.a(buffer, column.b, true));
						buffer.DirectRow(output.ID);
					}
					buffer.NextRow();
				}
			}
		}

		/// <summary>
		/// Every instance returns the same shared BigQueryProvider.Instance.
		/// </summary>
		internal override ComponentProviderBase Helper
		{
			get
			{
				return BigQueryProvider.Instance;
			}
		}
	}
}
