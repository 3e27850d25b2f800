/*
 * Runs SQL UPDATE statements against Marketo objects and returns the ids or GUIDs of the updated
 * records. The command adds companion columns that some tables need and passes the statement to
 * UpdateResultReader. That reader's CreateResult builds either a composite MarketoUpdateQuery or a
 * factory-made query. ReadResult serves one parameter set and ExecuteReaderCore serves repeated
 * sets, and both dispatch on query type and ResultMode. MarketoDateTime commands go through bulk
 * export into a JsonRecordSource, and UpperMarketoId commands go through ReadExportResults into
 * ReadResults. Null checks against the target table run before requests are sent.
 */
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Marketo.Types;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Marketo
{
	internal class MarketoUpdateCommand : UpdateCommand2<IMarketoClient, ExpressionBase>
	{
		public MarketoUpdateCommand(IMarketoClient client, SqlUpdate update)
			: base(client, update)
		{
		}

		protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider context)
		{
			// Unlike delete, fields marked RequiredForUpdate are also fetched as key columns, so
			// their current values are available when the update request is built.
			return context.Fields.Cast<MarketoFieldMetadata>().Where((MarketoFieldMetadata field) => field.IsPrimaryKey || field.VirtualFK || field.HasDefault || field.RequiredForUpdate).ToArray();
		}

		/// <summary>
		/// Finds sibling fields that share a ParentName with some column in the SET list but are
		/// not themselves in it. Example: SET A, where A, B and C all have ParentName P and D has
		/// none; parentNames is {P} and the result is B and C. Both name sequences are lazy and are
		/// re-enumerated for each field tested.
		/// </summary>
		private IEnumerable<MarketoFieldMetadata> GetDependentFields(MarketoObject marketoObject, SqlUpdate update)
		{
			IEnumerable<string> allowedColumns = update.Columns.Select((SqlColumn column) => column.Name);
			IEnumerable<string> parentNames = marketoObject.Fields.Cast<MarketoFieldMetadata>().Where((MarketoFieldMetadata field) => !string.IsNullOrEmpty(field.ParentName) && allowedColumns.Contains(field.Name)).Select((MarketoFieldMetadata field) => field.ParentName).Distinct();
			return marketoObject.Fields.Cast<MarketoFieldMetadata>().Where((MarketoFieldMetadata field) => parentNames.Contains(field.ParentName) && !allowedColumns.Contains(field.Name));
		}

		protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider context, SqlDmlStatement statement)
		{
			MarketoObject marketoObject = context as MarketoObject;
			string name;
			// A null table name, or any table not named below, falls through to the base columns.
			if ((name = statement.Table.Name) != null)
			{
				switch (name)
				{
				// Updates on Files always carry MimeType, and updates on DraftEmailContents always
				// carry ContentType, whichever columns were set.
				case "Files":
					return new List<ColumnMetadata>
					{
						marketoObject.FindField("MimeType")
					};
				// On Emails, the unset siblings of every updated grouped field are added, so the
				// group is sent as a whole.
				case "Emails":
					return this.GetDependentFields(marketoObject, statement as SqlUpdate).OfType<ColumnMetadata>().ToList();
				case "DraftEmailContents":
					return new List<ColumnMetadata>
					{
						marketoObject.FindField("ContentType")
					};
				}
			}
			return base.GetAdditionalColumns(context, statement);
		}

		// Only on Programs does an empty string count as NULL (its not-null Tags beside the nullable Costs).
		protected override bool TreatEmptyStringAsNull
		{
			get { return Table.Name == "Programs"; }
		}

		protected override IDataReaderCore CreateSelectForStatement(SqlUpdate update)
		{
			return new UpdateResultReader(GetConnection(), update);
		}

		private class UpdateResultReader : UpdateCommand2<IMarketoClient, ExpressionBase>.KeyFilterBase
		{
			public UpdateResultReader(IMarketoClient client, SqlUpdate update)
				: base(client, update)
			{
			}

			private IDataRecordReader ExecuteJson(IParameterCollection parameters)
			{
				MarketoCommandBase command = base.Result as MarketoCommandBase;
				// Only the first token of the bulk-export response is used. It is wrapped in a
				// one-element JArray so JsonRecordSource reads it as a single record.
				JObject result = (JObject)base.GetConnection().CreateBulkExport(command, parameters).First;
				return new JsonRecordSource(base.GetConnection(), command.GetObject(), new JArray(result), base.ResultMapping, base.HasFilter);
			}

			private IDataRecordReader ReadResults(IEnumerable<MarketoResult> results)
			{
				// A lone skipped result becomes a MarketoException carrying its reason's message
				// and code; Single throws if that result has no reasons or several. When there are
				// several results, skipped ones are simply dropped. For example, [id 5 ok,
				// skipped] yields a reader over [5].
				if (Enumerable.Count(results) == 1 && Enumerable.Single(results).status == ResultStatus.skipped)
				{
					throw new MarketoException(Enumerable.Single(Enumerable.Single(results).reasons).message, Enumerable.Single(Enumerable.Single(results).reasons).code);
				}
				MarketoCommandBase command = base.Result as MarketoCommandBase;
				// Objects keyed by GUID report marketoGUID strings; all others report integer ids.
				if (command.GetObject().HasGuidField)
				{
					IEnumerable<MarketoResult> source = Enumerable.Where(results, (MarketoResult result) => result.status != ResultStatus.skipped);
					string[] array = Enumerable.ToArray(Enumerable.Select(source, (MarketoResult result) => result.marketoGUID));
					return this.BuildReader<string>(array);
				}
				IEnumerable<MarketoResult> source2 = Enumerable.Where(results, (MarketoResult result) => result.status != ResultStatus.skipped);
				int[] array2 = Enumerable.ToArray(Enumerable.Select(source2, (MarketoResult result) => result.id));
				return this.BuildReader<int>(array2);
			}

			/// <summary>
			/// Runs every sub-command in order and returns one row id for the whole composite
			/// update; a ResultMode other than UpperMarketoId or MarketoDateTime is passed over silently.
			/// </summary>
			private int ExecuteUpdateQuery(MarketoUpdateQuery query, IParameterCollection parameters)
			{
				foreach (MarketoCommandBase command in query.Queries)
				{
					MarketoBatchMode resultMode = command.ResultMode;
					if (resultMode != MarketoBatchMode.MarketoDateTime)
					{
						if (resultMode == MarketoBatchMode.UpperMarketoId)
						{
							// Results of the sub-commands are not kept; only their effect on the
							// service matters before GetRowId computes the row id.
							base.GetConnection().ReadExportResults(command, parameters);
						}
					}
					else
					{
						base.GetConnection().CreateBulkExport(command, parameters);
					}
				}
				return query.GetRowId(parameters);
			}

			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				// Null checks against the target table run before any request is sent for this
				// parameter set.
				NullValueValidator.Validate((MarketoObject)base.TargetTable, this.statement, parameters);
				if (base.Result is MarketoUpdateQuery)
				{
					// A composite update returns a one-row reader holding the row id that
					// ExecuteUpdateQuery computed.
					int num = this.ExecuteUpdateQuery(base.Result as MarketoUpdateQuery, parameters);
					return this.BuildReader<int>(new int[]
					{
						num
					});
				}
				MarketoCommandBase command = (MarketoCommandBase)base.Result;
				MarketoBatchMode resultMode = command.ResultMode;
				if (resultMode == MarketoBatchMode.MarketoDateTime)
				{
					return this.ExecuteJson(parameters);
				}
				if (resultMode != MarketoBatchMode.UpperMarketoId)
				{
					// Only modes UpperMarketoId and MarketoDateTime are handled; any other mode fails here rather than being
					// sent.
					throw new NotImplementedException();
				}
				IEnumerable<MarketoResult> results = base.GetConnection().ReadExportResults(command, parameters);
				return this.ReadResults(results);
			}

			private IEnumerable<MarketoResult> ExecuteBatch(MarketoCommandBase command, IReadOnlyParameterCollection parameters)
			{
				List<MarketoResult> list = new List<MarketoResult>();
				// One validator is built and reused. While IsReadOnly returns true, each pass
				// checks not-null columns and then appends that call's results, so all results
				// come back as one list.
				NullValueValidator validator = new NullValueValidator((MarketoObject)base.TargetTable, this.statement);
				while (parameters.IsReadOnly())
				{
					validator.ValidateNotNull(parameters);
					IEnumerable<MarketoResult> enumerable = base.GetConnection().ReadExportResults(command, parameters);
					foreach (MarketoResult current in enumerable)
					{
						list.Add(current);
					}
				}
				return list;
			}

			/// <summary>
			/// Merges the top-level properties of every response into one object; arrays under a
			/// repeated property name are concatenated and other values take the later response's value.
			/// </summary>
			private JObject ExecuteBatchJson(MarketoCommandBase command, IReadOnlyParameterCollection parameters)
			{
				JObject jObject = new JObject();
				NullValueValidator validator = new NullValueValidator((MarketoObject)base.TargetTable, this.statement);
				while (parameters.IsReadOnly())
				{
					validator.ValidateNotNull(parameters);
					JObject jObject2 = (JObject)base.GetConnection().CreateBulkExport(command, parameters).First;
					foreach (JProperty current in jObject2.Properties())
					{
						jObject.Merge(new JObject(current), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Concat });
					}
				}
				return jObject;
			}

			protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
			{
				// Batch and standard queries share the repeated-parameter path and the same
				// ResultMode dispatch as ReadResult.
				if (base.Result is MarketoBatchQuery || base.Result is MarketoStandardQuery)
				{
					MarketoCommandBase command = (MarketoCommandBase)base.Result;
					MarketoBatchMode resultMode = command.ResultMode;
					if (resultMode == MarketoBatchMode.MarketoDateTime)
					{
						JObject result = this.ExecuteBatchJson(command, parameters);
						return new JsonRecordSource(base.GetConnection(), command.GetObject(), new JArray(result), base.ResultMapping, base.HasFilter);
					}
					if (resultMode != MarketoBatchMode.UpperMarketoId)
					{
						throw new NotImplementedException();
					}
					IEnumerable<MarketoResult> results = this.ExecuteBatch(command, parameters);
					return this.ReadResults(results);
				}
				else
				{
					if (base.Result is MarketoUpdateQuery)
					{
						// A composite update collects one row id per pass, so three passes give a
						// reader with three ids.
						List<int> list = new List<int>();
						NullValueValidator validator = new NullValueValidator((MarketoObject)base.TargetTable, this.statement);
						while (parameters.IsReadOnly())
						{
							validator.ValidateNotNull(parameters);
							int num = this.ExecuteUpdateQuery(base.Result as MarketoUpdateQuery, parameters);
							list.Add(num);
						}
						return this.BuildReader<int>(list.ToArray());
					}
					// Any other command reads all results in one call with the whole parameter
					// collection.
					IEnumerable<MarketoResult> results2 = base.GetConnection().ReadAllResults(base.Result as MarketoCommandBase, parameters);
					return this.ReadResults(results2);
				}
			}

			protected override ExpressionBase CreateResult(SqlUpdate update, IParameterCollection parameters)
			{
				MarketoObject marketoObject = base.TargetTable as MarketoObject;
				ExpressionBase result;
				// A composite update query is tried first. If TryCreate fails, the factory builds
				// the query using the object's ReverseMultiplicity.
				if (MarketoUpdateQuery.TryCreate(out result, marketoObject, update, parameters))
				{
					return result;
				}
				return MarketoQueryFactory2.CreateUpdateQuery(marketoObject.ReverseMultiplicity, marketoObject, update, parameters);
			}
		}
	}
}
