// The record request of the Salesforce insert, update and delete commands: made once from the statement's columns and the places of their parameters, it writes one partner service record a row (written from the commands' calls).
namespace Devart.Data.Salesforce
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Xml;
	using Devart.Data.Expressions;
	using Devart.Data.Internal.PartnerService;

	internal sealed class ConstraintBase
	{
		private readonly ISchemaProvider table;
		private readonly List<ColumnMetadata> fields = new List<ColumnMetadata>();
		private readonly List<int> positions = new List<int>();

		internal ConstraintBase(IParameterCollection parameters)
		{
		}

		internal ConstraintBase(IParameterCollection parameters, ISchemaProvider table, SqlUpdateStatementBase statement)
		{
			this.table = table;
			for (int i = 0; i < statement.Columns.Count; i++)
			{
				fields.Add(table.GetTable(statement.Columns[i].Name));
				positions.Add(parameters.IndexOf(((SqlParameter)statement.Values[i]).Name));
			}
		}

		/// <summary>
		/// A null value is sent in fieldsToNull, so that the service clears the field.
		/// </summary>
		internal sObject Generate(IParameterCollection parameters)
		{
			XmlDocument document = new XmlDocument();
			List<XmlElement> elements = new List<XmlElement>();
			List<string> nullFields = new List<string>();
			for (int i = 0; i < fields.Count; i++)
			{
				object value = parameters[positions[i]].Value;
				if (value == null || value == DBNull.Value)
				{
					nullFields.Add(fields[i].Name);
					continue;
				}
				XmlElement element = document.CreateElement(fields[i].Name);
				element.InnerText = FormatValue(value, fields[i].DbType);
				elements.Add(element);
			}
			sObject record = new sObject();
			record.type = table.Name;
			record.Any = elements.ToArray();
			if (nullFields.Count > 0)
				record.fieldsToNull = nullFields.ToArray();
			return record;
		}

		private static string FormatValue(object value, DbType type)
		{
			if (value is byte[] bytes)
				return Convert.ToBase64String(bytes);
			if (value is bool flag)
				return XmlConvert.ToString(flag);
			if (value is DateTime date)
				return type == DbType.Date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : XmlConvert.ToString(date, XmlDateTimeSerializationMode.RoundtripKind);
			if (value is IFormattable formattable)
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}
	}
}
