/*
 * Extends the profiler history serializer for MySQL. It registers column types for the status flag
 * and for the profile's duration and percentage columns, and it stores diagram elements as a
 * Format attribute followed by GraphML text. On load, any node with a Format attribute becomes a
 * diagram element parsed by the matching plan format; all other nodes go to the base class.
 */
using System;

using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;
using Devart.Shell;
using System.Xml;

namespace Devart.SytaTor.MySql
{
	internal class MySqlProfilerHistorySerializer: SqlProfilerHistorySerializer
	{
		public MySqlProfilerHistorySerializer(IIocContainer container):base(container)
		{
			columnTypesByName.Add("StatusGlobal", typeof(bool));
			columnTypesByName.Add("duration", typeof(Decimal));
			columnTypesByName.Add("percentage", typeof(Decimal));
		}
		protected override ProfilerElement LoadProfilerElement(XmlNode node)
		{
			XmlElement ele = node as XmlElement;

			if(ele != null && ele.HasAttribute("Format"))
			{
				IPlanFormat format;
				switch (ele.GetAttribute("Format"))
				{
					case "V1":
						format = new PlanFormatV1().Parse(ele.InnerText);
						break;
					case "V2":
						format = new PlanFormatV2().Parse(ele.InnerText);
						break;
					case "MariaDb":
						format = new PlanFormatMariaDb().Parse(ele.InnerText);
						break;
					// An unrecognized format still yields a diagram element, but with null data
					// and no warning.
					default:
						format = null;
						break;
				}

				var element = new ProfilerElement(ProfilerElementType.Diagram, format);
				element.HasWarning = format != null && format.HasWarnings;

				return element;
			}
			return base.LoadProfilerElement(node);
		}
		protected override void SaveProfilerElement(XmlWriter writer, ProfilerElement profilerElement)
		{
			if (profilerElement.ElementType == ProfilerElementType.Diagram)
			{
				IPlanFormat format = profilerElement.Data as IPlanFormat;
				// A diagram whose data is not an IPlanFormat writes neither the attribute nor any
				// content.
				if (format != null)
				{
					writer.WriteAttributeString("Format", format.Format);
					writer.WriteString(format.GraphMl);
				}
			}
			else
				base.SaveProfilerElement(writer, profilerElement);
		}
	}
}
