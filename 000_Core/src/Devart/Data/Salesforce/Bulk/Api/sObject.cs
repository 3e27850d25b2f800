// A record of the bulk service's query result (generated-proxy form, as 103 Bulk.Api's other types), which 102's QueryResult holds; no file reads its fields.
namespace Devart.Data.Salesforce.Bulk.Api
{
	[System.Xml.Serialization.XmlType(Namespace = "http://www.force.com/2009/06/asyncapi/dataload")]
	public class sObject
	{
	}
}
