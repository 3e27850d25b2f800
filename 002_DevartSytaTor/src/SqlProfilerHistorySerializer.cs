namespace Devart.SytaTor
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Xml;
	using Devart.Shell.Common.Comparer;

	/// <summary>
	/// Provides methods for serialization/deserialization of <see cref="SqlProfilerHistory"/>.
	/// </summary>
	public class SqlProfilerHistorySerializer
    {
		/// <summary>
		/// Gets or sets the profiler history tag.
		/// </summary>
		/// <value>The profiler history tag.</value>
		protected const string ProfilerHistoryTag = "ProfilerHistory";

		/// <summary>
		/// Gets or sets the profiler result tag.
		/// </summary>
		/// <value>The profiler result tag.</value>
		protected const string ProfilerResultTag = "ProfilerResult";

		/// <summary>
		/// Gets or sets the profiler result date attribute.
		/// </summary>
		/// <value>The profiler result date attribute.</value>
		protected const string ProfilerResultDateAttr = "Date";

		/// <summary>
		/// Gets or sets the profiler result duration attribute.
		/// </summary>
		/// <value>The profiler result duration attribute.</value>
		protected const string ProfilerResultDurationAttr = "Duration";

		/// <summary>
		/// Gets or sets the profiler result display name attribute.
		/// </summary>
		/// <value>The profiler result display name attribute.</value>
		protected const string ProfilerResultDisplayNameAttr = "DisplayName";

		/// <summary>
		/// Gets or sets the profiler result SQL tag.
		/// </summary>
		/// <value>The profiler result SQL tag.</value>
		protected const string ProfilerResultSqlTag = "SQL";

		/// <summary>
		/// Gets or sets the profile elements tag.
		/// </summary>
		/// <value>The profile elements tag.</value>
		protected const string ProfileElementsTag = "Elements";

		/// <summary>
		/// Gets or sets the profile element tag.
		/// </summary>
		/// <value>The profile element tag.</value>
		protected const string ProfileElementTag = "Element";

		/// <summary>
		/// Gets or sets the profile element row tag.
		/// </summary>
		/// <value>The profile element row tag.</value>
		protected const string ProfileElementRowTag = "ElementRow";

		/// <summary>
		/// Gets or sets the profile element name attribute.
		/// </summary>
		/// <value>The profile element name attribute.</value>
		protected const string ProfileElementNameAttr = "Name";

		/// <summary>
		/// Gets or sets the profile properties row tag.
		/// </summary>
		/// <value>The profile properties row tag.</value>
		protected const string ProfilePropertiesRowTag = "PropertiesRow";

		private const string ProfilerResultPropertiesTag = "Properties";
		/// <summary>
		/// The "u" pattern is culture-invariant and sortable; GetDateParsed reads it back with the
		/// same pattern, so both must change together.
		/// </summary>
		private const string DateTimeFromat = "u";

		/// <summary>
		/// Gets or sets the column types by column name.
		/// </summary>
		/// <value>The column types by column name.</value>
		protected Dictionary<string, Type> columnTypesByName;

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlProfilerHistorySerializer"/> class.
		/// </summary>
		public SqlProfilerHistorySerializer()
		{
			// Column names from XML are matched to types regardless of case.
			this.columnTypesByName = new Dictionary<string, Type>(
				new StringCaseInsensitiveEqualityComparer());
		}

		/// <summary>
		/// Serializes the specified history.
		/// </summary>
		/// <param name="history">The history.</param>
		/// <param name="writer">The writer.</param>
		public void Save(IEnumerable<ProfilerHistoryElement> history, XmlWriter writer)
        {
            writer.WriteStartElement(ProfilerHistoryTag);
            foreach (ProfilerHistoryElement profilerResult in history)
            {
                writer.WriteStartElement(ProfilerResultTag);

                SaveProfilerHistoryElementProperties(writer, profilerResult);

				writer.WriteStartElement(ProfileElementsTag);
				// A result without elements still writes an empty Elements tag so the layout stays
				// uniform.
				if (profilerResult.Elements != null)
				{
					foreach (ProfilerElement profileElement in profilerResult.Elements)
					{
						SaveResult(writer, profileElement);
					}
				}
				writer.WriteEndElement();

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

		/// <summary>
		/// Deserializes the specified reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns>Deserilized profiler history.</returns>
		public IEnumerable<ProfilerHistoryElement> Load(XmlReader reader)
        {
            List<ProfilerHistoryElement> historyResult = new List<ProfilerHistoryElement>();

            XmlDocument document = new XmlDocument();
            document.Load(reader);
            // Results are found anywhere in the document by tag name, not only under the root
            // history tag.
            foreach (XmlNode node in document.GetElementsByTagName(ProfilerResultTag))
            {
                ProfilerHistoryElement element = this.LoadProfilerResult(node);
                // A result that fails to load is skipped, so one damaged entry does not stop the
                // rest.
                if (element != null)
                {
                    historyResult.Add(element);
                }
            }

            // Loaded results are ordered oldest first, whatever their order in the file.
            historyResult.Sort(ProfilerHistoryElement.CompareByDateAscending);

            return historyResult;
		}

		/// <summary>
		/// Determines whether the specified element name is valid.
		/// </summary>
		/// <param name="elementName">The name of the element.</param>
		/// <returns>True if the specified name is valid; otherwise, false.</returns>
		protected virtual bool IsValidElementName(string elementName)
		{
			// Only execution plan elements are restored; the comparison ignores case.
			return string.Compare(elementName, "ExecutionPlan", true, CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Gets the server version number.
		/// </summary>
		/// <param name="serverVersion">The server version.</param>
		/// <returns>Server version number.</returns>
		protected virtual int GetServerVersionNumber(string serverVersion)
		{
			// Derived serializers must override this if saved properties contain a ServerVersion
			// row with a value.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Loads the profiler result by the specified node.
		/// </summary>
		/// <param name="resultNode">The result node.</param>
		/// <returns>Profiler history element.</returns>
		protected virtual ProfilerHistoryElement LoadProfilerResult(XmlNode resultNode)
		{
            // Any failure here, including a missing SQL tag or Date attribute, turns the whole
            // result into null.
            try
            {
                DataTable properties = this.GetProfilerResultPropertiesTable(ProfilerResultPropertiesTag);
                this.LoadDataTable(properties, resultNode.SelectSingleNode(ProfilerResultPropertiesTag), ProfilePropertiesRowTag);
                int serverVersionNumber = 0;
                foreach (DataRow dataRow in properties.Rows)
                {
                    if (dataRow[ProfileElementNameAttr].ToString() != "ServerVersion")
                    {
                        continue;
                    }
                    // A missing version value leaves the version number at 0.
                    if (dataRow["Value"] == null || dataRow["Value"] == DBNull.Value)
                    {
                        break;
                    }
                    serverVersionNumber = this.GetServerVersionNumber(dataRow["Value"].ToString());
                    break;
                }

                float duration = 0;
                XmlAttribute attribute = resultNode.Attributes[ProfilerResultDurationAttr];
                if (attribute != null)
                {
                    // An unreadable duration leaves the value at 0 instead of failing the load.
                    float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
                }

				ProfilerHistoryElement historyElement = new ProfilerHistoryElement(
                    resultNode[ProfilerResultSqlTag].InnerText,
                    SqlProfilerHistorySerializer.GetDateParsed(resultNode.Attributes[ProfilerResultDateAttr].Value),
                    duration,
                    properties,
                    this.CreateProfileElements(resultNode));

                if (resultNode.Attributes[ProfilerResultDisplayNameAttr] != null)
                {
                    historyElement.DisplayName = resultNode.Attributes[ProfilerResultDisplayNameAttr].Value;
                }
                historyElement.ServerVersionNumber = serverVersionNumber;
                return historyElement;
            }
            catch (Exception)
            {
                return null;
            }
		}

		/// <summary>
		/// Gets the profiler result properties table.
		/// </summary>
		/// <param name="elementName">The element name of the properties.</param>
		/// <returns>DataTable with element properties.</returns>
		protected virtual DataTable GetProfilerResultPropertiesTable(string elementName)
		{
			return new DataTable { TableName = elementName };
		}

		/// <summary>
		/// Loads the data table.
		/// </summary>
		/// <param name="dt">The DataTable instance to load.</param>
		/// <param name="resultNode">The result node.</param>
		/// <param name="rowTag">The row tag.</param>
		protected void LoadDataTable(DataTable dt, XmlNode resultNode, string rowTag)
		{
			// Columns are taken from the first row only; later rows must have the same child
			// elements in the same order.
			XmlNodeList rows = resultNode.SelectNodes(rowTag);
			bool firstRow = true;
			foreach (XmlNode node in rows)
			{
				XmlNodeList childNodes = node.ChildNodes;
				List<object> data = new List<object>(childNodes.Count);
				foreach (XmlNode childNode in childNodes)
				{
					string columnName = childNode.Name;

					if (firstRow)
					{
						dt.Columns.Add(columnName, this.GetDataColumnType(columnName));
					}

					data.Add(this.ConvertValueToColumnType(columnName, childNode.InnerText));
				}

				// A row element with no children adds no row.
				if (data.Count > 0)
				{
					object[] dataArray = new object[data.Count];
					data.CopyTo(dataArray);
					dt.Rows.Add(dataArray);
				}

				firstRow = false;
			}
		}

		/// <summary>
		/// Gets the type of the data column.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <returns>Type of the data column.</returns>
		private Type GetDataColumnType(string columnName)
		{
			Type type;
			if (this.columnTypesByName.TryGetValue(columnName, out type))
			{
				return type;
			}
			// Columns without a registered type are kept as strings.
			return typeof(string); // default type
		}

		/// <summary>
		/// Converts the value to column type.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="value">The value.</param>
		/// <returns>Converted value.</returns>
		private object ConvertValueToColumnType(string columnName, string value)
		{
			Type type;
			if (this.columnTypesByName.TryGetValue(columnName, out type))
			{
				if (type == typeof(bool))
				{
					// This throws on text that is not a boolean, which fails the caller's load.
					return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
				}
				if (type == typeof(decimal))
				{
					decimal result;
					if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
					{
						return result;
					}
					// Unparsable decimals become 0; this is an int and not a decimal.
					return 0;
				}
			}
			return value;
		}

		private ProfilerElement[] CreateProfileElements(XmlNode node)
		{
			List<ProfilerElement> elements = new List<ProfilerElement>();
			XmlNodeList nodes = node.SelectNodes("Elements/Element");
			foreach (XmlNode elementNode in nodes)
			{
				ProfilerElement element = this.LoadProfileElement(elementNode);
				if (element != null)
				{
					elements.Add(element);
				}
			}
		
			return elements.ToArray();
		}

		private ProfilerElement LoadProfileElement(XmlNode resultNode)
		{
			try
			{
				// A failing element is dropped alone, while the other elements of the result still
				// load.
				return this.LoadProfilerElement(resultNode);
			}
			catch (Exception)
			{
			}

			return null;
		}

		private void SaveResult(XmlWriter writer, ProfilerElement profileElement)
        {
            writer.WriteStartElement(ProfileElementTag);
            writer.WriteAttributeString(ProfileElementNameAttr, profileElement.Name);
			this.SaveProfilerElement(writer, profileElement);
            writer.WriteEndElement();
        }

		/// <summary>
		/// Saves the profiler history element properties in XML writer.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="profilerResult">The profiler history element.</param>
		protected virtual void SaveProfilerHistoryElementProperties(XmlWriter writer, ProfilerHistoryElement profilerResult)
        {
            writer.WriteAttributeString(ProfilerResultDateAttr, profilerResult.Date.ToString(DateTimeFromat, CultureInfo.InvariantCulture));
            // The display name is always written; LoadProfilerResult only restores it when the
            // attribute exists.
            writer.WriteAttributeString(ProfilerResultDisplayNameAttr, profilerResult.DisplayName);
            writer.WriteAttributeString(ProfilerResultDurationAttr, profilerResult.Duration.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement(ProfilerResultSqlTag);
            writer.WriteValue(profilerResult.SqlText);
            writer.WriteEndElement();

            writer.WriteStartElement(ProfilerResultPropertiesTag);
            foreach (DataRow dataRow in profilerResult.Properties.Rows)
            {
                writer.WriteStartElement(ProfilePropertiesRowTag);
                foreach (DataColumn dataColumn in profilerResult.Properties.Columns)
                {
                    writer.WriteStartElement(dataColumn.ColumnName);
                    // Null values are written as empty elements, which read back as empty strings.
                    if (dataRow[dataColumn] != null && dataRow[dataColumn] != DBNull.Value)
                    {
                        writer.WriteValue(dataRow[dataColumn]);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
		}

		/// <summary>
		/// Saves the profiler element in XML writer.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="element">The element.</param>
		protected virtual void SaveProfilerElement(XmlWriter writer, ProfilerElement element)
		{
			var dataTable = element.Data as DataTable;
			if (dataTable == null)
			{
				// Only DataTable data can be saved; any other type aborts the whole save.
				throw new NotSupportedException(string.Format("Could not save the profiler data of type '{0}'.", element.Data == null ? "Unknown" : element.Data.GetType().FullName));
			}

			foreach (DataRow dataRow in dataTable.Rows)
			{
				writer.WriteStartElement(ProfileElementRowTag);
				foreach (DataColumn dataColumn in dataTable.Columns)
				{
					writer.WriteStartElement(dataColumn.ColumnName);
					if (dataRow[dataColumn] != null && dataRow[dataColumn] != DBNull.Value)
					{
						writer.WriteValue(dataRow[dataColumn]);
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Loads the profiler element from XML node.
		/// </summary>
		/// <param name="node">The XML node.</param>
		/// <returns>Loaded profiler element.</returns>
		protected virtual ProfilerElement LoadProfilerElement(XmlNode node)
		{
			string elementName = node.Attributes[ProfileElementNameAttr].Value;
			if (!this.IsValidElementName(elementName))
			{
				return null;
			}

			DataTable dataTable = new DataTable();
			dataTable.TableName = node.Attributes[ProfileElementNameAttr].Value;

			bool firstRow = true;
			XmlNodeList nodes = node.SelectNodes(ProfileElementRowTag);
			foreach (XmlNode dataRowNode in nodes)
			{
				XmlNodeList childNodes = dataRowNode.ChildNodes;
				List<object> data = new List<object>(childNodes.Count);
				foreach (XmlNode dataColumnNode in childNodes)
				{
					string columnName = dataColumnNode.Name;

					if (firstRow)
					{
						dataTable.Columns.Add(columnName, this.GetDataColumnType(columnName));
					}

					data.Add(this.ConvertValueToColumnType(columnName, dataColumnNode.InnerText));
				}

				if (data.Count > 0)
				{
					object[] dataArray = new object[data.Count];
					data.CopyTo(dataArray);
					dataTable.Rows.Add(dataArray);
				}

				firstRow = false;
			}

			// The description column is dropped on load so it can be made again from the plan
			// rows.
			if (dataTable != null && string.Compare(elementName, "ExecutionPlan", true, CultureInfo.InvariantCulture) == 0 && dataTable.Columns.Contains("DescriptionField"))
			{
				dataTable.Columns.Remove("DescriptionField");
			}

			return new ProfilerElement(elementName, dataTable);
        }

        private static DateTime GetDateParsed(string date)
        {
			return DateTime.ParseExact(date, DateTimeFromat, CultureInfo.InvariantCulture);
		}
    }
}
