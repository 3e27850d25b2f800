/*
 * Runs the getdeleted stored procedure, which returns the ids of a module's deleted records as a
 * one-column result. GetArgumentTypes declares its two arguments, a module name and a DateTime
 * cutoff, and BuildCommand wraps the procedure in a GetDeletedCommand. Read takes the argument
 * values by the names the procedure declared, finds the module's single primary-key column to
 * build the result schema, and returns the ids from GetDeletedIds through an array reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
	internal sealed class GetDeletedProcedure : StoredProcedureExecutor<ZohoProvider>
	{
		private const string GetDeletedName = "getdeleted";

		public GetDeletedProcedure(ZohoProvider provider, SqlStoredProcedure procedure) : base(provider, procedure)
		{
		}

		/// <summary>
		/// The name match ignores case; any other name gets null instead of a type list.
		/// </summary>
		protected override List<DbType> GetArgumentTypes(string procedureName)
		{
			string lowered = procedureName.ToLowerInvariant();
			string name = lowered;
			if (name != null && name == "getdeleted")
			{
				return new List<DbType>
				{
					DbType.String,
					DbType.DateTime
				};
			}
			return null;
		}

		protected override IDataReaderCore BuildCommand(SqlStoredProcedure procedure)
		{
			return new GetDeletedProcedure.GetDeletedCommand(this.GetConnection(), procedure);
		}

		private sealed class GetDeletedCommand : DbCommandBase
		{
			/// <summary>
			/// Argument names are kept in declared order, so Read expects the module name first and
			/// the cutoff second; a name other than getdeleted fails here, before Read can run.
			/// </summary>
			internal GetDeletedCommand(ZohoProvider provider, SqlStoredProcedure procedure)
			{
				this.provider = provider;
				this.procedureName = procedure.Name.ToLower();
				this.argumentNames = (from a in procedure.Arguments
				select ((SqlParameter)a).Name).ToArray<string>();
				if (this.procedureName.ToLowerInvariant() != "getdeleted")
				{
					throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", this.procedureName));
				}
			}

			public override IDataRecordReader Read(IParameterCollection parameters, FetchMode behavior)
			{
				string lowered = this.procedureName.ToLowerInvariant();
				string name = lowered;
				if (name == null || !(name == "getdeleted"))
				{
					throw new InvalidOperationException(this.procedureName);
				}
				// A procedure declared with fewer than two arguments throws
				// IndexOutOfRangeException on these lookups, and the module name must be a string
				// or the cast throws.
				string moduleName = (string)parameters[this.argumentNames[0]].Value;
				DateTime? since = default(DateTime?);
				// A null cutoff is passed to GetDeletedIds as a null since value; any other value
				// goes through Convert.ToDateTime, which parses strings with the current culture.
				if (parameters[this.argumentNames[1]].Value != null)
				{
					since = new DateTime?(Convert.ToDateTime(parameters[this.argumentNames[1]].Value));
				}
				ISchemaProvider table = this.provider.Parameters.GetColumn(moduleName);
				// Single throws if the module has no primary field or more than one.
				Devart.Data.ColumnMetadata primaryKey = table.Fields.Single((Devart.Data.ColumnMetadata a) => a.Primary);
				string[] deletedIds = this.provider.GetDeletedIds(moduleName, since);
				ColumnInfoCollection columns = new ColumnInfoCollection();
				columns.Add(new ColumnInfo(primaryKey));
				columns.Seal();
				return new ArrayDataReader<string>(columns, 0, deletedIds);
			}

			/// <summary>
			/// Only a disposing call drops the provider reference.
			/// </summary>
			protected override void ReleaseResources(bool disposing)
			{
				if (disposing)
				{
					this.provider = null;
				}
			}

			private string procedureName;

			private string[] argumentNames;

			private ZohoProvider provider;
		}
	}
}
