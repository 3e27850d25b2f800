using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.SytaTor.SqlServer.Profiler.Statistics;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// Extends the history serializer so that each result also stores its wait statistics table and
	/// each statement element stores its plan and query statistics. Plans and statistics are
	/// written and read with XmlSerializer. The currentPlan field carries state between calls on
	/// the same instance. On save, a plan is written only when it differs from the last one
	/// written. On load, an element without a ShowPlanXML child reuses the last plan that was read.
	/// Elements must therefore be loaded in the order they were saved.
	/// </summary>
	internal class ProfilerHistorySerializer : SqlProfilerHistorySerializer
    {
		private const string WaitStatsPropertiesTag = "WaitStats";
		private const string WaitStatsPropertiesRowTag = "WaitStatsRow";


		private ShowPlanXML currentPlan;
		private XmlSerializer planXmlSerializer;
        private XmlSerializer statisticSerializer;

        public ProfilerHistorySerializer()
        {
			planXmlSerializer = new XmlSerializer(typeof(ShowPlanXML));
            statisticSerializer = new XmlSerializer(typeof(QueryStatistics));
        }

        protected override int GetServerVersionNumber(string serverVersion)
        {
            // The version number is parsed by the IServerInformation resolved from the SQL
            // provider's service container.
            return ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IServerInformation>().GetServerVersionNumber(serverVersion);
        }

        protected override void SaveProfilerHistoryElementProperties(XmlWriter writer, ProfilerHistoryElement profilerResult)
        {
            base.SaveProfilerHistoryElementProperties(writer, profilerResult);

            ProfilerDataTable resultData = profilerResult.Data as ProfilerDataTable;
            if (resultData != null && resultData.WaitStats != null)
            {
                // Layout:
                // <WaitStats><WaitStatsRow><ColumnName>value</ColumnName>…</WaitStatsRow>…</WaitStats>,
                // one row element per DataRow, with one child element for every column in the
                // table.
                writer.WriteStartElement(WaitStatsPropertiesTag);

                foreach (DataRow resultRow in resultData.WaitStats.Rows)
                {
                    writer.WriteStartElement(WaitStatsPropertiesRowTag);

                    foreach (DataColumn resultColumn in resultData.WaitStats.Columns)
                    {
                        writer.WriteStartElement(resultColumn.ColumnName);
                        // Null and DBNull cells still produce an element, left empty, so every row
                        // keeps the same set of column elements.
                        if (resultRow[resultColumn] != null && resultRow[resultColumn] != DBNull.Value)
                        {
                            writer.WriteValue(resultRow[resultColumn]);
                        }
                        writer.WriteEndElement();
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

        protected override void SaveProfilerElement(XmlWriter writer, ProfilerElement element)
        {
            if (element.Data == null)
            {
				throw new InvalidOperationException("Could not save a data of profiler element. The data is null.");
            }
			StmtData stmtResult = element.Data as StmtData;
			if (stmtResult == null)
			{
				throw new NotSupportedException(String.Format("Could not save the profiler data of type '{0}'.", element.Data.GetType().FullName));
			}

			// StatementId is always written; LoadProfilerElement uses it to pick the statement out
			// of the current plan.
			writer.WriteAttributeString("StatementId", stmtResult.StatementId.ToString());

            ShowPlanXML plan = null;
            QueryStatistics statistics = null;
			// Takes the first ShowPlanXmlViewModel plan and the first QueryStatisticsViewModel
			// statistics found among the child elements; later matches are ignored.
			if (element.Elements != null)
			{
				for (int i = 0; i < element.Elements.Length; i++)
				{
					if (plan == null)
					{
						var xmlModel = element.Elements[i].Data as ShowPlanXmlViewModel;
						if (xmlModel != null)
						{
							plan = xmlModel.Plan;
						}
					}

					if (statistics == null)
					{
						var statisticsModel = element.Elements[i].Data as QueryStatisticsViewModel;
						if (statisticsModel != null)
						{
							statistics = statisticsModel.Statistics;
						}
					}
                }
			}

			// Comparison is by reference: consecutive elements sharing one plan object write it
			// only once, and the later elements carry only their StatementId.
			if (plan != null && plan != currentPlan)
			{
                // Actual and SqlQuery are written only alongside a plan, matching the loader,
                // which reads them only when a ShowPlanXML child is present; Actual becomes "True"
                // or "False", which Boolean.Parse accepts.
                writer.WriteAttributeString("Actual", plan.Actual.ToString());
                writer.WriteAttributeString("SqlQuery", plan.SqlQuery);

                currentPlan = plan;
				var writerSettings = new XmlWriterSettings
				{
					OmitXmlDeclaration = true
				};
                // Wraps the existing writer with the XML declaration omitted, so the plan is
                // nested as a child element rather than started as a new document.
                planXmlSerializer.Serialize(XmlWriter.Create(writer, writerSettings), currentPlan);

                if (statistics != null)
                {
                    // Statistics are written only together with a newly written plan; an element
                    // that reuses an earlier plan stores no statistics.
                    statisticSerializer.Serialize(writer, statistics);
                }
            }
		}

        protected override ProfilerHistoryElement LoadProfilerResult(XmlNode resultNode)
        {
            ProfilerHistoryElement result = base.LoadProfilerResult(resultNode);
            if (result != null)
            {
                XmlNode waitStatsNode = resultNode.SelectSingleNode(WaitStatsPropertiesTag);
                if (waitStatsNode != null)
                {
                    DataTable waitStatsTable = new DataTable();

                    // The cast throws InvalidCastException if the base loader produced Data that
                    // is not a ProfilerDataTable.
                    LoadDataTable(waitStatsTable, waitStatsNode, WaitStatsPropertiesRowTag);
                    ((ProfilerDataTable)result.Data).WaitStats = waitStatsTable;
                }
            }
            return result;
        }

        protected override ProfilerElement LoadProfilerElement(XmlNode node)
        {
            QueryStatistics stat = null;
			if (node.HasChildNodes)
			{
				foreach (XmlNode xmlNode in node.ChildNodes)
				{
					if (xmlNode.Name == "ShowPlanXML")
					{
                        var readingString = new StringReader(xmlNode.OuterXml);

                        // Replaces the shared currentPlan, so this plan is also used by the
                        // following elements that have no ShowPlanXML child.
                        currentPlan = (ShowPlanXML)planXmlSerializer.Deserialize(readingString);

                        // The raw XML and the two attributes from the element node are restored
                        // onto the plan, because the serializer does not fill them from the plan
                        // markup.
                        currentPlan.Xml = xmlNode.OuterXml;
                        currentPlan.Actual = Boolean.Parse(node.Attributes["Actual"].Value);
                        currentPlan.SqlQuery = node.Attributes["SqlQuery"].Value;
					}
                    else if (xmlNode.Name == "QueryStatistics")
                    {
                        var readingString = new StringReader(xmlNode.OuterXml);

                        stat = (QueryStatistics)statisticSerializer.Deserialize(readingString);
                    }
                }
			}

			// If no earlier element carried a ShowPlanXML child, currentPlan is still null at this
			// point; stat stays null when the node has no QueryStatistics child.
			return MsSqlProfiler.CreateProfilerElement(currentPlan, currentPlan.GetStatement(int.Parse(node.Attributes["StatementId"].Value)), stat);
		}

		protected override DataTable GetProfilerResultPropertiesTable(string elementName)
		{
            // Result property tables are created as ProfilerDataTable, the type that can hold
            // WaitStats.
            return new ProfilerDataTable { TableName = elementName };
		}
	}
}
