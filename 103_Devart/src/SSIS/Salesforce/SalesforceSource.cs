/*
 * SSIS source component that reads Salesforce data through SalesforceCommand.
 * ProvideComponentProperties adds IncludeDeleted, OptimizeQuery and BulkQuery custom properties,
 * each false by default. CreateCommand reads them back by name and copies them, along with an
 * optional CommandTimeout, onto the command built by the base component. PerformUpgrade brings
 * stored metadata up to the version declared in the component attribute.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

using Devart.Data.Salesforce;

namespace Devart.SSIS.Salesforce
{
	/// <summary>
	/// PerformUpgrade reads CurrentVersion from this attribute at run time as its target version.
	/// </summary>
	[Microsoft.SqlServer.Dts.Pipeline.DtsPipelineComponentAttribute(
		 ComponentType = Microsoft.SqlServer.Dts.Pipeline.ComponentType.SourceAdapter
		,DisplayName = "Devart Salesforce Source"
		,Description = "Extracts data from the Salesforce."
		,LocalizationType = typeof(SalesforceSource)
		,UITypeName = "Devart.SSIS.Common.Design.CrmSourceComponentUI, Devart.SSIS.Salesforce.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701"
		,IconResource = "Devart.SSIS.Salesforce.Images.Source.ico"
		,CurrentVersion=1)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class SalesforceSource : SqlShim.SourceComponent
	{
		internal const string ComponentName = "Devart Salesforce Source";
		internal const string ComponentDescription = "Extracts data from the Salesforce.";
		internal const string ComponentIconName = "Devart.SSIS.Salesforce.Images.Source.ico";
		internal const string UITypeName = "Devart.SSIS.Common.Design.CrmSourceComponentUI, Devart.SSIS.Salesforce.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";
		internal const int ComponentVersion = 1;

		/// <summary>
		/// The base component uses 500 as the default batch size.
		/// </summary>
		protected override int DefaultBatchSize { get { return 500; } }

		protected override string ConnectionName { get { return "SalesforceConnectionManager"; } }
		protected override string ConnectionType { get { return "QuadeNiaalesforce"; } }
		protected override string ConnectionDescription { get { return "Devart Connection Manager for Salesforce connections"; } }

		/// <summary>
		/// These names must match the exact strings CreateCommand and PerformUpgrade use to index
		/// the collection.
		/// </summary>
		public override void ProvideComponentProperties()
		{
			base.ProvideComponentProperties();

			IDTSCustomProperty100 includeDeletedProperty = ComponentMetaData.CustomPropertyCollection.New();
			includeDeletedProperty.Name = "IncludeDeleted";
			includeDeletedProperty.Value = false;
			includeDeletedProperty.Description = "Including the deleted records in the result.";

			IDTSCustomProperty100 optimizeProperty = ComponentMetaData.CustomPropertyCollection.New();
			optimizeProperty.Name = "OptimizeQuery";
			optimizeProperty.Value = false;
			optimizeProperty.Description = "Determines whether to use optimizations for retrieving large amount of data. "
				+ "If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. "
				+ "Default value is False.";

			IDTSCustomProperty100 bulkProperty = ComponentMetaData.CustomPropertyCollection.New();
			bulkProperty.Name = "BulkQuery";
			bulkProperty.Value = false;
			bulkProperty.Description = "Use Bulk API to query large data sets and reduce the number of API requests.";
		}

		public override void PerformUpgrade(int pipelineVersion)
		{
			int currentVersion = ((Microsoft.SqlServer.Dts.Pipeline.DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(GetType(), typeof(Microsoft.SqlServer.Dts.Pipeline.DtsPipelineComponentAttribute), false)).CurrentVersion;
			// Metadata at or above the current version gets only the version stamp below.
			if (ComponentMetaData.Version < currentVersion)
			{
				bool foundOptimized = false;
				foreach (IDTSCustomProperty100 property in ComponentMetaData.CustomPropertyCollection)
					if (property.Name == "OptimizeQuery")
						foundOptimized = true;
				// When no OptimizeQuery property exists, the one named BulkQuery is renamed to
				// OptimizeQuery, keeping its stored value, and a new BulkQuery set to false is
				// added.
				if (!foundOptimized)
				{
					IDTSCustomProperty100 optimizeProperty = ComponentMetaData.CustomPropertyCollection[@"BulkQuery"];
					optimizeProperty.Name = "OptimizeQuery";
					optimizeProperty.Description = "Determines whether to use optimizations for retrieving large amount of data. "
						+ "If True, provider tries to apply ORDER BY and LIMIT to get parts of result set step by step to avoid possible timeouts. "
						+ "Default value is False.";

					IDTSCustomProperty100 bulkProperty = ComponentMetaData.CustomPropertyCollection.New();
					bulkProperty.Name = "BulkQuery";
					bulkProperty.Value = false;
					bulkProperty.Description = "Use Bulk API to query large data sets and reduce the number of API requests.";
				}
			}
			// Stamped on every call, including when no upgrade was needed.
			ComponentMetaData.Version = currentVersion;
		}

		protected override IDbCommand CreateCommand(IDbConnection connection, string sql)
		{
			// The cast requires the base component to have built a SalesforceCommand.
			var command = (SalesforceCommand)base.CreateCommand(connection, sql);
			// The unboxing casts expect bool values under these names, as
			// ProvideComponentProperties creates them.
			command.IncludeDeleted = (bool)ComponentMetaData.CustomPropertyCollection["IncludeDeleted"].Value;
			command.OptimizeQuery = (bool)ComponentMetaData.CustomPropertyCollection["OptimizeQuery"].Value;
			command.BulkQuery = (bool)ComponentMetaData.CustomPropertyCollection["BulkQuery"].Value;
			// CommandTimeout is optional: it is applied only when the helper finds it, converted
			// with Convert.ToInt32.
			IDTSCustomProperty100 commandTimeout = SqlShim.SsisHelpers.FindCustomProperty(ComponentMetaData, "CommandTimeout");
			if (commandTimeout != null)
				command.CommandTimeout = (int)Convert.ToInt32(commandTimeout.Value);
			return command;
		}

		/// <summary>
		/// Supplies the shared SalesforceConnectionManagerInfo instance to the base component.
		/// </summary>
		internal override SSIS.Common.ComponentBase Helper { get { return SalesforceConnectionManagerInfo.Instance; } }
	}
}
