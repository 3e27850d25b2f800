/*
 * Prepares the URI for a SELECT against a Marketo object. It chooses what fields parameter to send
 * and how approval status is filtered, leaving WHERE filters and paging to PagedGetRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
	internal class FilterQueryBuilder : MarketoUriBuilder
	{
		public FilterQueryBuilder(MarketoObject objectInfo, ColumnValueCollector collector, SqlSelect select, IParameterCollection parameters)
			: base(objectInfo, collector, select, parameters)
		{
			// Labelled objects send Description as the fields value. ContentOnly requests add
			// fields only for Leads.
			if (!ContentOnly)
			{
				if (objectInfo.HasLabel)
					AppendNamedValue("fields", objectInfo.Description);
				else if (objectInfo.Name != "LeadChanges")
					AppendFieldsParameter(this, objectInfo, select.Columns);
			}
			else if (objectInfo.Name == "Leads")
				AppendFieldsParameter(this, objectInfo, select.Columns);

			switch (objectInfo.Access)
			{
				case ApprovalState.Parameter:
					// If the caller has no @p_status parameter, one is added with a null value so
					// the placeholder always has a parameter to read; status is sent only when the
					// caller binds a non-null value.
					string statusParameterName = "@p_status";
					if (!parameters.Any(parameter => parameter.Name == statusParameterName))
						parameters.Add(statusParameterName, DbType.String, null);
					int parameterIndex = parameters.IndexOf(statusParameterName);
					MarketoFieldMetadata statusField = objectInfo.FindField("Status");
					AddNamedParameter(parameterIndex, statusField.ApiName, statusField);
					break;
				case ApprovalState.Approved:
					AppendNamedValue("status", "approved");
					break;
				case ApprovalState.Draft:
					AppendNamedValue("status", "draft");
					break;
			}

			objectInfo.GetContext();
		}

		internal static void AppendFieldsParameter(MarketoUriBuilder builder, MarketoObject objectInfo, List<SqlColumn> columns)
		{
			// Fields are listed only when the column count differs from the object's field count,
			// or when the object is hidden or system. Example: selecting three of ten columns with
			// API names a, b and c gives fields=a%2Cb%2Cc after EscapeDataString.
			if (columns.Count() != objectInfo.Fields.Cast<ColumnMetadata>().Count() || objectInfo.IsHidden || objectInfo.IsSystem)
			{
				StringBuilder fields = new StringBuilder();
				bool hasFields = false;
				foreach (SqlColumn column in columns)
				{
					MarketoFieldMetadata field = objectInfo.FindField(column.Name);
					// VirtualFK fields and fields with a non-default ContentReadMode are left out;
					// if none remain, no fields parameter is written.
					if (!field.VirtualFK && field.ContentReadMode == ContentReadMode.Default)
					{
						if (hasFields)
							fields.Append(',');
						fields.Append(field.ApiName);
						hasFields = true;
					}
				}

				if (fields.Length > 0)
					builder.AppendNamedValue("fields", Uri.EscapeDataString(fields.ToString()));
			}
		}
	}
}
