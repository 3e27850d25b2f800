/*
 * Builds a JSON delete request for a Marketo object from a SQL DELETE. The constructor collects
 * key values from the WHERE clause and creates the URI builder from them; in mode d it also adds
 * each key column to the URI. The body has the form {"deleteBy":"idField", "input":[...]}, where
 * deleteBy appears only for objects with a GUID field. GetRequestStream writes a single item.
 * GetBatchStream writes items while the collection reports IsReadOnly and stops at the object's
 * Priority count.
 */
using Devart.Data;
using Devart.Data.Expressions;
using System;
using System.Linq;
using System.IO;
using System.Text;

namespace Devart.Data.Marketo
{
	class DeleteLeadsRequest : RequestBody
	{
		public override string GetHttpMethod()
		{
			// Access modes SingleEntity, b and d send deletes as POST; every other mode uses HTTP DELETE.
			switch (this.GetObject().FieldKind)
			{
				case AccessMode.SingleEntity:
				case AccessMode.b:
				case AccessMode.d:
					return "POST";
				default:
					return "DELETE";
			}
		}

		private bool hasDeleteBy;
		public bool HasDeleteBy() { return hasDeleteBy; }
		private void HasDeleteBy(bool value) { this.hasDeleteBy = value; }

		public override string GetMethodName() { return ColumnPairWrapper.JsonContentType; }

		public DeleteLeadsRequest(MarketoObject descr, SqlDelete node, IParameterCollection row)
			: base(descr)
		{
			ColumnValueCollector mf = new ColumnValueCollector(descr, node);

			this.SetUriBuilder(new MarketoUriBuilder(descr, mf, node, row));

			// True only for modes c and b.
			this.HasDeleteBy(descr.FieldKind == AccessMode.c || descr.FieldKind == AccessMode.b);

			if (descr.FieldKind == AccessMode.d)
				foreach (var prop in mf.KeyColumns())
				{
					MarketoFieldMetadata p = this.GetObject().FindField(prop.Key.Name);
					SqlNode sqlNode = prop.Value;
					// For each key column, its API name and its value node, resolved against the
					// row, are added to the URI.
					this.GetUriBuilder().AppendNamedValue(p.ApiName, String.Empty);
					this.GetUriBuilder().AppendNode(sqlNode, p, row);
				}
		}
		StringBuilder body = new StringBuilder();
		private void AppendHeader(StringBuilder builder)
		{
			builder.Append('{');
			if (this.GetObject().HasGuidField)
				builder.AppendFormat("\"{0}\":\"{1}\",", "deleteBy", "idField");
			builder.Append("\"input\":[");
		}
		private void AppendFooter(StringBuilder builder)
		{
			builder.Append("]}");
		}
		private void AppendItem(StringBuilder builder, IParameterCollection row)
		{
			object value;

			// ListMembers takes its id from the last parameter; every other object takes it from
			// the first.
			if (this.GetObject().Name() == "ListMembers")
				value = row.Last().Value;
			else
				value = row.First().Value;

			// A GUID is written as a quoted string and a numeric id unquoted; for example, value
			// 42 gives {"id": 42}.
			if (this.GetObject().HasGuidField)
				builder.AppendFormat("{{\"marketoGUID\": \"{0}\"}}", value);
			else
				builder.AppendFormat("{{\"id\": {0}}}", value);
		}

		public override Stream GetRequestStream(IParameterCollection row)
		{
			// The body is reset on each call, so repeated calls never add to earlier output.
			body = new StringBuilder();
			this.AppendHeader(body);
			this.AppendItem(body, row);
			this.AppendFooter(body);
			return new MemoryStream(Utf8.GetBytes(body.ToString()));
		}

		public override Stream GetBatchStream(IReadOnlyParameterCollection pp, out int length)
		{
			body = new StringBuilder();
			length = 0;
			this.AppendHeader(body);
			// Items after the first are separated by commas. The loop breaks once length reaches
			// Priority: with Priority 300, at most 300 items are written; with Priority 0 or less,
			// exactly one item is written. length returns the number of items written.
			while (pp.IsReadOnly())
			{
				if (length > 0)
					body.Append(',');
				this.AppendItem(body, pp);
				length++;
				if (length >= this.GetObject().Priority)
					break;
			}
			this.AppendFooter(body);
			return new MemoryStream(Utf8.GetBytes(body.ToString()));
		}
	}
}
